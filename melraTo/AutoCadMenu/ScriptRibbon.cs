/*
 * Finds or creates a ribbon tab and a panel inside it in the AutoCAD ribbon, and fills the panel
 * with two large buttons that share one command handler. ScriptTab looks the tab up by id and adds
 * it if absent, ScriptPanel does the same for the panel by UID within that tab, and
 * ScriptPanelSource gives that panel a source when it has none. ApplyPanelSource is the entry
 * point: it builds the static PanelSource through BuildPanelItems when none is cached, then
 * attaches it to the panel. All state is static, so the button objects are single instances reused
 * by every build.
 */
using System;

using Autodesk.Windows;
using BrasaTro.TalsaVio.AutoCAD.Addins.UI.Commands;
using BrasaTro.TalsaVio.AutoCAD.Addins.UI;

using System.Windows.Controls;

using BrasaTro.TalsaVio.AutoCAD.Addins;

namespace AutoCadMenu
{
	internal static class ScriptRibbon
	{
		#region Private Vars

		/// <summary>
		/// Cached source built by BuildPanelItems; null means it has not been built yet or was
		/// dropped by ApplyPanelSource(true).
		/// </summary>
		internal static RibbonPanelSource PanelSource;

		#region Private Vars: Panels

		private static RibbonPanel _UIRibbonPanel = new RibbonPanel();
		private static RibbonControl _UIRibbonControl = new RibbonControl();

		#endregion Private Vars: Panels

		#region Private Vars: Buttons

		private static RibbonToggleButton _chkDeleteMenu = new RibbonToggleButton();
		/// <summary>
		/// Static instances, so a rebuild reconfigures and re-adds these same objects rather than
		/// new ones.
		/// </summary>
		private static RibbonButton _btnManicTime = new RibbonButton();
		private static RibbonButton _btnScriptEditor = new RibbonButton();

		#endregion Private Vars: Buttons

		#region Private Vars: MenuItem Controls

		private static bool _DeleteMenu = false;
		private static Theme _AutoCADTheme;

		#endregion Private Vars: MenuItem Controls

		#endregion Private Vars

		#region Public Properties

		public static bool DeleteMenu
		{
			get { return _DeleteMenu; }
			set { _DeleteMenu = value; }
		}

		public static Theme AutoCADTheme
		{
			get { return _AutoCADTheme; }
			set { _AutoCADTheme = value; }
		}

		#endregion Public Properties

		#region Create Ribbon

		#region ItemsExist

		internal static bool ItemsExist
		{
			// True only when both button ids are found in the panel's source; reading
			// ScriptPanelSource here can itself create the tab, panel and an empty source.
			get
			{
				if (ScriptPanelSource.FindItem("MelraToEditor_ScriptEditor_Ids") != null)
					if (ScriptPanelSource.FindItem("MelraToEditor_RunRecent_Ids") != null)
						return true;
				
				return false;
			}
		}

		#endregion ItemsExist

		#region ScriptPanelSource

		internal static RibbonPanelSource ScriptPanelSource
		{
			get
			{
				// A source is assigned only when the panel has none; its UID matches the one
				// BuildPanelItems gives PanelSource.
				if (ScriptPanel.Source == null)
				{
					ScriptPanel.Source = new RibbonPanelSource();
					ScriptPanel.SourceId = "MelraToEditor_Source_Ids";
					ScriptPanel.Source.UID = "MelraToEditor_Source_Ids";
				}

				return ScriptPanel.Source;
			}
		}

		#endregion ScriptPanelSource

		#region ScriptPanel

		internal static RibbonPanel ScriptPanel
		{
			get
			{
				RibbonPanel rp = null;

				// Linear search by UID; the first matching panel wins.
				for (int i = 0; i < ScriptTab.Panels.Count; i++)
				{
					RibbonPanel item = ScriptTab.Panels[i];
					if (item.UID == "MelraToEditor_ManiTimeAndEditor_Ids")
					{
						rp = item;
						break;
					}
				}

				// Reading this property adds the panel to the tab as a side effect when it is
				// missing.
				if (rp == null)
				{
						rp = new RibbonPanel();
						rp.UID = "MelraToEditor_ManiTimeAndEditor_Ids";
						ScriptTab.Panels.Add(rp);
				}

				return rp;
			}
		}

		#endregion ScriptPanel

		#region ScriptTab

		internal static RibbonTab ScriptTab
		{
			get
			{
				RibbonTab rt = ComponentManager.Ribbon.FindTab("MelraToEditorRibbonTab_ManicTime_And_Script_Editor");
				// When the tab is absent it is created and added, so this getter does not return
				// null.
				if (rt == null)
				{
					rt = new RibbonTab();
					rt.Id = "MelraToEditorRibbonTab_ManicTime_And_Script_Editor";
					rt.Name = "MelraToEditorRibbonTab_ManicTime_And_Script_Editor";
					rt.Title = "Script Tools";
					ComponentManager.Ribbon.Tabs.Add(rt);
				}

				return rt;
			}
		}

		#endregion

		#region IsPanelAdded

		internal static bool IsPanelAdded
		{
			get
			{
				// Fast path: the cached source is already attached; reading ScriptPanel here
				// creates the tab and panel if they are missing.
				if (PanelSource != null)
				{
					if (PanelSource == ScriptPanel.Source)
					{
						return true;
					}
				}

				// FindTab is used first because reading ScriptTab would add the tab when it does
				// not exist.
				if (ComponentManager.Ribbon.FindTab("MelraToEditorRibbonTab_ManicTime_And_Script_Editor") != null)
				{
					if (ScriptTab != null)
					{
						foreach (RibbonPanel item in ScriptTab.Panels)
						{

							if (item.UID == "MelraToEditor_ManiTimeAndEditor_Ids")
							{
								return true;
							}

							if (item.Source.Equals(ScriptPanelSource))
							{ return true; }
						}
					}
					return false;
				}

				return false;
			}
		}

		#endregion IsPanelAdded

		#region ApplyPanelSource

		internal static bool ApplyPanelSource(bool dispose)
		{
			try
			{
				// Dropping the reference forces BuildPanelItems to make a fresh source on the next
				// step.
				if (dispose == true)
				{
					PanelSource = null;
				}//If the user asks to destroy then clear the panel item from memory

				#region( 1 ) if we DO NOT have a panel, then create a new panel

				if (PanelSource == null)
				{						
					BuildPanelItems();
				}

				#endregion( 1 ) if we DO NOT have a panel, then create a new panel

				#region( 2 ) if we DO have a panel, then check the source to make sure it's what we expect, if not assign it

				// Compared by reference; the panel is reassigned only when it holds some other
				// source object.
				if (ScriptPanel.Source != PanelSource)
				{
					ScriptPanel.Source = PanelSource;
				}
				
				#endregion
				// Any exception in building or assigning yields false instead of propagating.
				return true;
			}
			catch { return false; }
		}

		#endregion ApplyPanelSource

		#region BuildPanelItems

		internal static void BuildPanelItems()
		{
			try
			{
				// One handler instance is given to both buttons for this build.
				ScriptEditorCommandHandler RibbonCommand = new ScriptEditorCommandHandler();


				// A new source is made only when none is cached, so ApplyPanelSource always
				// reaches this with a fresh one.
				if (PanelSource == null)
				{
					PanelSource = new RibbonPanelSource();
					PanelSource.Title = "Script Editor";
					PanelSource.UID = "MelraToEditor_Source_Ids";
				}

				#region RowPanel

				if (PanelSource.FindItem("MelraToEditor_RibbonRow_Ids") == null)
				{
					RibbonRowPanel RibbonR = new RibbonRowPanel();
					RibbonR.Id = "MelraToEditor_RibbonRow_Ids";
					RibbonR.IsTopJustified = true;
				}
				else
				{
					// An existing item with the row id is taken out of the source's items.
					RibbonRowPanel RibbonR = (RibbonRowPanel)PanelSource.FindItem("MelraToEditor_RibbonRow_Ids");
					PanelSource.Items.Remove(RibbonR);
				}

				#endregion RowPanel

				#region ScriptEditor

				// Configuration runs only when no item with this id is in the source yet, which is
				// always the case for a fresh source.
				if (PanelSource.FindItem("MelraToEditor_ScriptEditor_Ids") == null)
				{
					RibbonToolTip RibbonTTEdit = new RibbonToolTip();
					RibbonTTEdit.Title = "Script Editor";
					RibbonTTEdit.Content = "Click to Open Script Editor";
					// The help file path is the assembly location plus the file name; a path that
					// cannot form a Uri throws and the outer catch leaves the source partly built.
					RibbonTTEdit.HelpSource = new Uri(melraTo_MyPlugin.AssemblyLocation + @"\TALDARENScriptEditor.chm");
					RibbonTTEdit.HelpTopic = "TALDARENScriptEditor";

					_btnScriptEditor.CommandHandler = RibbonCommand;
					_btnScriptEditor.Id = "MelraToEditor_ScriptEditor_Ids";

					_btnScriptEditor.Text = "Script Editor";
					_btnScriptEditor.ToolTip = RibbonTTEdit;
					_btnScriptEditor.Size = RibbonItemSize.Large;
					_btnScriptEditor.ShowImage = true;
					_btnScriptEditor.ShowText = true;
					_btnScriptEditor.Orientation = System.Windows.Controls.Orientation.Vertical;
					_btnScriptEditor.Image = BitmapHelper.ToBitmapImage(ScriptResources.CMSA_TLSC_16_EDIT);
					_btnScriptEditor.LargeImage = BitmapHelper.ToBitmapImage(ScriptResources.CMSA_TLSC_32_EDIT);

					_btnScriptEditor.HelpSource = new Uri(melraTo_MyPlugin.AssemblyLocation + @"\TALDARENScriptEditor.chm");
					_btnScriptEditor.HelpTopic = "TALDARENScriptEditor";
					_btnScriptEditor.IsEnabled = true;

				}

				#endregion ScriptEditor

				#region Run
				// Same pattern as the editor button, with its own id, tooltip and images.
				if (PanelSource.FindItem("MelraToEditor_RunRecent_Ids") == null)
				{
					RibbonToolTip RibbonTT = new RibbonToolTip();
					RibbonTT.Title = "Run";
					RibbonTT.Content = "Run MANICTIME";
					RibbonTT.HelpSource = new Uri(melraTo_MyPlugin.AssemblyLocation + @"\TALDARENScriptEditor.chm");
					RibbonTT.HelpTopic = "TALDARENScriptEditor";

					_btnManicTime.CommandHandler = RibbonCommand;
					_btnManicTime.Id = "MelraToEditor_RunRecent_Ids";

					_btnManicTime.Text = "Run";
					_btnManicTime.ToolTip = RibbonTT;
					_btnManicTime.Size = RibbonItemSize.Large;
					_btnManicTime.ShowImage = true;
					_btnManicTime.ShowText = true;
					_btnManicTime.Orientation = System.Windows.Controls.Orientation.Vertical;
					_btnManicTime.Image = BitmapHelper.ToBitmapImage(ScriptResources.CMSA_TLSC_16_RUN);
					_btnManicTime.LargeImage = BitmapHelper.ToBitmapImage(ScriptResources.CMSA_TLSC_32_RUN);

					_btnManicTime.HelpSource = new Uri(melraTo_MyPlugin.AssemblyLocation + @"\TALDARENScriptEditor.chm");
					_btnManicTime.HelpTopic = "TALDARENScriptEditor";
					_btnManicTime.IsEnabled = true;

				}

				#endregion Run

				#region Adding the Rows

				// Both buttons are added on every call whatever the checks above found, which is
				// why ApplyPanelSource calls this only when PanelSource is null.
				PanelSource.Items.Add(_btnScriptEditor);
				PanelSource.Items.Add(_btnManicTime);

				#endregion Adding the Rows
			}
			catch
			{
			}
		}

		#endregion BuildPanelItems

		#endregion Create Ribbon
	}
	
}
