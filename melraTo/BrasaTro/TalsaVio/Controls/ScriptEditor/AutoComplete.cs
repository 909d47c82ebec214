using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
	internal sealed class AutoComplete : ApplicationSettingsBase
	{
		private static AutoComplete defaultInstance = (AutoComplete)SettingsBase.Synchronized(new AutoComplete());

		public static AutoComplete Default
		{
			get
			{
				return AutoComplete.defaultInstance;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		public global::System.Collections.Specialized.StringCollection CommandAutoComplete
		{
			get
			{
				return (global::System.Collections.Specialized.StringCollection)this[global::AutoCadMenu.StringTable2.GetString(2661)];
			}
			set
			{
				this[global::AutoCadMenu.StringTable2.GetString(2661)] = value;
			}
		}

		[DebuggerNonUserCode]
		[UserScopedSetting]
		public global::System.Collections.Specialized.StringCollection FolderAutoCompete
		{
			get
			{
				return (global::System.Collections.Specialized.StringCollection)this[global::AutoCadMenu.StringTable2.GetString(2700)];
			}
			set
			{
				this[global::AutoCadMenu.StringTable2.GetString(2700)] = value;
			}
		}
	}
}
