/*
 * Keeps process-wide static references to two AutoCAD customization toolbars, a menu group, six
 * toolbar buttons and a change flag, and fills them through InitializeToolbars. That method stores
 * both toolbars first, then builds two buttons on the editor toolbar and four on the add-in
 * toolbar, and finally raises the flag. Two event-argument classes carry either an operation's
 * success flag with an exception, or a web request with the error it raised. BitmapHelper turns a
 * GDI+ bitmap into a WPF BitmapImage through an in-memory PNG, and writes bitmaps to disk as BMP.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;
using System.Security.Policy;
using BrasaTro.TalsaVio.AutoCAD.Addins.UI;

namespace AutoCadMenu
{
	/// <summary>
	/// All state lives in static fields, so creating an instance adds nothing; every property
	/// simply reads or writes one of those shared fields.
	/// </summary>
	internal class ToolbarManager
	{
		private static Autodesk.AutoCAD.Customization.Toolbar scriptEditorToolbar;
		private static Autodesk.AutoCAD.Customization.Toolbar scriptEditorAddinToolbar;
		private static Autodesk.AutoCAD.Customization.MenuGroup toolsMenuGroup;
		private static Autodesk.AutoCAD.Customization.ToolbarButton scriptEditorEditButton;
		private static Autodesk.AutoCAD.Customization.ToolbarButton scriptEditorRunButton;
		private static Autodesk.AutoCAD.Customization.ToolbarButton helpButton;
		private static Autodesk.AutoCAD.Customization.ToolbarButton aboutButton;
		private static Autodesk.AutoCAD.Customization.ToolbarButton registerButton;
		private static Autodesk.AutoCAD.Customization.ToolbarButton checkForUpdatesButton;
		/// <summary>
		/// Set to true at the end of InitializeToolbars; no code here ever sets it back to false.
		/// </summary>
		private static bool contentsChanged;
		public ToolbarManager()
		{
		}
		internal static Autodesk.AutoCAD.Customization.Toolbar taldarenScriptEditorToolbar
		{
			get
			{
				return scriptEditorToolbar;
			}
			set
			{
				scriptEditorToolbar = value;
			}
		}
		internal static Autodesk.AutoCAD.Customization.Toolbar taldarenScriptEditorAddinToolbar
		{
			get
			{
				return scriptEditorAddinToolbar;
			}
			set
			{
				scriptEditorAddinToolbar = value;
			}
		}
		internal static Autodesk.AutoCAD.Customization.MenuGroup cmsaToolsMenuGroup
		{
			get
			{
				return toolsMenuGroup;
			}
			set
			{
				toolsMenuGroup = value;
			}
		}
		internal static Autodesk.AutoCAD.Customization.ToolbarButton ScriptEditorEditButton
		{
			get
			{
				return scriptEditorEditButton;
			}
			set
			{
				scriptEditorEditButton = value;
			}
		}
		internal static Autodesk.AutoCAD.Customization.ToolbarButton ScriptEditorRunButton
		{
			get
			{
				return scriptEditorRunButton;
			}
			set
			{
				scriptEditorRunButton = value;
			}
		}
		internal static Autodesk.AutoCAD.Customization.ToolbarButton HelpButton
		{
			get
			{
				return helpButton;
			}
			set
			{
				helpButton = value;
			}
		}
		internal static Autodesk.AutoCAD.Customization.ToolbarButton AboutButton
		{
			get
			{
				return aboutButton;
			}
			set
			{
				aboutButton = value;
			}
		}
		internal static Autodesk.AutoCAD.Customization.ToolbarButton RegisterButton
		{
			get
			{
				return registerButton;
			}
			set
			{
				registerButton = value;
			}
		}
		internal static Autodesk.AutoCAD.Customization.ToolbarButton CheckForUpdatesButton
		{
			get
			{
				return checkForUpdatesButton;
			}
			set
			{
				checkForUpdatesButton = value;
			}
		}
		internal static bool ContentsChanged
		{
			get
			{
				return contentsChanged;
			}
			set
			{
				contentsChanged = value;
			}
		}
		/// <summary>
		/// The toolbars are assigned before any button is built because each button constructor
		/// takes one of them as its parent. Each button has its own try block, so one failure
		/// leaves only that property unchanged (null on a first call) while the remaining buttons
		/// are still created.
		/// </summary>
		internal static void InitializeToolbars(Autodesk.AutoCAD.Customization.Toolbar editorToolbar, Autodesk.AutoCAD.Customization.Toolbar addinToolbar)
		{
			taldarenScriptEditorToolbar = editorToolbar;
			taldarenScriptEditorAddinToolbar = addinToolbar;
			try
			{
				ScriptEditorEditButton = new Autodesk.AutoCAD.Customization.ToolbarButton(StringTable2.GetString(3026), StringTable2.GetString(3475), taldarenScriptEditorToolbar, -1);
			}
			catch
			{
			}
			try
			{
				ScriptEditorRunButton = new Autodesk.AutoCAD.Customization.ToolbarButton(StringTable2.GetString(2987), StringTable2.GetString(3275), taldarenScriptEditorToolbar, -1);
			}
			catch
			{
			}
			try
			{
				CheckForUpdatesButton = new Autodesk.AutoCAD.Customization.ToolbarButton(StringTable2.GetString(3151), StringTable2.GetString(4535), taldarenScriptEditorAddinToolbar, -1);
			}
			catch
			{
			}
			try
			{
				RegisterButton = new Autodesk.AutoCAD.Customization.ToolbarButton(StringTable2.GetString(3194), StringTable2.GetString(4570), taldarenScriptEditorAddinToolbar, -1);
				// Only the register button gets a separator; if its constructor throws, this line
				// is skipped as well.
				RegisterButton.DrawSeparator = true;
			}
			catch
			{
			}
			try
			{
				HelpButton = new Autodesk.AutoCAD.Customization.ToolbarButton(StringTable2.GetString(3067), StringTable2.GetString(4587), taldarenScriptEditorAddinToolbar, -1);
			}
			catch
			{
			}
			try
			{
				AboutButton = new Autodesk.AutoCAD.Customization.ToolbarButton(StringTable2.GetString(3108), StringTable2.GetString(3849), taldarenScriptEditorAddinToolbar, -1);
			}
			catch
			{
			}
			// The flag is raised even if every button constructor failed.
			ContentsChanged = true;
		}
	}
	/// <summary>
	/// The fields are internal, so code in the same assembly can change them after construction,
	/// while outside callers see only the read-only properties.
	/// </summary>
	internal class OperationResultEventArgs : System.EventArgs
	{
		internal bool succeeded;
		internal System.Exception exception;
		public OperationResultEventArgs(bool succeeded, System.Exception error)
		{
			this.succeeded = succeeded;
			exception = error;
		}
		public bool Succeeded
		{
			get
			{
				return succeeded;
			}
		}
		public System.Exception Error
		{
			get
			{
				return exception;
			}
		}
	}
	/// <summary>
	/// Pairs the HttpWebRequest that failed with the exception it raised, so a handler can inspect
	/// both together.
	/// </summary>
	internal class WebRequestFailedEventArgs : System.EventArgs
	{
		internal System.Net.HttpWebRequest request;
		internal System.Exception exception;
		internal WebRequestFailedEventArgs(System.Net.HttpWebRequest request, System.Exception error)
		{
			this.request = request;
			exception = error;
		}
		public System.Net.HttpWebRequest Request
		{
			get
			{
				return request;
			}
		}
		public System.Exception Error
		{
			get
			{
				return exception;
			}
		}
	}
	internal static class BitmapHelper
	{
		/// <summary>
		/// The bitmap is saved as PNG into a memory stream, and the stream position is reset to 0
		/// so the BitmapImage decodes from the start rather than from the end of the written data.
		/// Any failure returns an empty BitmapImage instead of null.
		/// </summary>
		internal static BitmapImage ToBitmapImage(Bitmap bitmap)
		{
			MemoryStream stream = default(MemoryStream);
			BitmapImage image = default(BitmapImage);
			try
			{
				// The theme picks which grey becomes transparent: 192,192,192 for Dark,
				// otherwise 93,93,93. This changes the caller's bitmap, not a copy.
				if (ScriptRibbon.AutoCADTheme == Theme.Dark)
				{
					bitmap.MakeTransparent(System.Drawing.Color.FromArgb(192, 192, 192));
				}
				else
				{
					bitmap.MakeTransparent(System.Drawing.Color.FromArgb(93, 93, 93));
				}
				stream = new MemoryStream();
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				// Without this reset, BitmapImage would begin reading at the end of the PNG data
				// just written and find nothing to decode.
				stream.Position = 0;
				BitmapImage result = new BitmapImage();
				result.BeginInit();
				result.StreamSource = stream;
				result.EndInit();
				image = result;
			}
			catch
			{
				image = new BitmapImage();
			}
			return image;
		}
		/// <summary>
		/// Always writes BMP data, whatever extension fileName carries; errors such as a bad path
		/// are swallowed, so the caller cannot tell whether the file was written.
		/// </summary>
		internal static void SaveBitmapToFile(Bitmap bitmap, string fileName)
		{
			try
			{
				bitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);
			}
			catch
			{
			}
		}
	}
}
