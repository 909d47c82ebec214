/*
 * Reads AutoCAD settings from the current user's registry, reads and writes a flag on the active
 * profile, edits and grants read access to a configuration XML file, and merges a ribbon tab from
 * a separate customization file into each workspace of the main one. Registry paths are built by
 * joining strings: the root, a release key taken from the running AutoCAD version, a separator
 * string and a profile name. ReleaseKey feeds CurrentProfileName, and ProfileEnabled needs both.
 * All values are static and are loaded from StringTable2 when the type initializes.
 */
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Collections.Specialized;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;

namespace AutoCadMenu
{
    internal static class CustomizationHelper
    {
        /// <summary>
        /// Prefix under HKEY_CURRENT_USER for every registry path built here; version and profile
        /// parts are appended to it without any separator.
        /// </summary>
        internal
      static string AutoCadRegistryRoot = StringTable2.GetString(7203);
        internal static string CuiFileName = StringTable2.GetString(5113);
        internal static string CuiDirectory = StringTable2.GetString(7326);
        internal static string ReservedSetting = StringTable2.GetString(7409);
        /// <summary>
        /// RibbonTabAlias and RibbonTabId together identify the ribbon tab that is looked up in
        /// workspaces and in the source customization file.
        /// </summary>
        internal static string RibbonTabAlias = StringTable2.GetString(4762);
        internal static string RibbonTabId = StringTable2.GetString(7432);
        public static StringCollection InstalledVersionKeys
        {
            get
            {
                try
                {
                    StringCollection sc = new StringCollection();

                    RegistryKey rk = Registry.CurrentUser.OpenSubKey(AutoCadRegistryRoot, false);

                    // Each subkey name under the root is one version key, and IsAnyProfileEnabled
                    // appends these names to the root.
                    sc.AddRange(rk.GetSubKeyNames());
                    rk.Close();

                    return sc;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
        public static bool IsAnyProfileEnabled
        {
            get
            {
                try
                {
                    // Returns true at the first profile of any installed version whose flag
                    // converts to true, and false only after every profile of every version has
                    // been checked.
                    foreach (string versionKey in InstalledVersionKeys)
                    {
                        StringCollection sc = new StringCollection();

                        RegistryKey rk = Registry.CurrentUser.OpenSubKey(AutoCadRegistryRoot + versionKey, false);

                        sc.AddRange(rk.GetSubKeyNames());
                        rk.Close();

                        foreach (string key in sc)
                        {
                            using (RegistryKey profileKey = Registry.CurrentUser.OpenSubKey(AutoCadRegistryRoot + versionKey + StringTable2.GetString(789) + key, false))
                            {
                                // Convert.ToBoolean turns a missing (null) value into false and
                                // any nonzero DWORD into true, so profiles without the value count
                                // as disabled.
                                if (Convert.ToBoolean(profileKey.GetValue(StringTable2.GetString(6839))))
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    return false;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
        static string CurrentProfileName
        {
            get
            {
                try
                {
                    // Reads the active profile name from a key under a second path built from the
                    // current release, so it depends on ReleaseKey.
                    return Registry.CurrentUser.OpenSubKey
                  (StringTable2.GetString(6856) + ReleaseKey, false).GetValue(StringTable2.GetString(6909)).ToString();
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
        static string ReleaseKey
        {
            get
            {
                try
                {
                    string release = StringTable2.GetString(6922);

                    int versionPart = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Major;
                    // With AutoCAD version 24.1, the result is the prefix string, then "24", then
                    // the separator string, then "1".
                    release += versionPart.ToString() + StringTable2.GetString(6925);

                    versionPart = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Minor;
                    release += versionPart.ToString();

                    return release;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
        public static bool ProfileEnabled
        {
            get
            {
                try
                {
                    // Starts as true, so if the key or value can't be read or converted, the empty
                    // catch below leaves the profile reported as enabled.
                    bool enabled = true;

                    RegistryKey rk = Registry.CurrentUser.OpenSubKey(
                        AutoCadRegistryRoot + ReleaseKey
                      + StringTable2.GetString(789) + CurrentProfileName, false);

                    try
                    {
                        // The stored DWORD goes through ToInt32 and then ToBoolean, so 0 reads as
                        // false and any other number as true.
                        enabled = Convert.ToBoolean(Convert.ToInt32(rk.GetValue(StringTable2.GetString(6839))));

                        rk.Close();
                    }
                    catch
                    {
                    }

                    return enabled;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            set
            {
                try
                {
                    try
                    {
                        // CreateSubKey opens the profile key or creates it if it is missing, so
                        // the first write works on a fresh profile.
                        RegistryKey rk = Registry.CurrentUser.CreateSubKey(AutoCadRegistryRoot + ReleaseKey
                         + StringTable2.GetString(789) + CurrentProfileName);

                        // The bool is stored as a DWORD, so true is written as 1 and false as 0,
                        // which the getter reads back.
                        rk.SetValue(StringTable2.GetString(6839), value, RegistryValueKind.DWord);

                        rk.Flush();

                        rk.Close();
                    }
                    catch
                    {
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
        internal static void SecureConfigFile(string directory)
        {
            FileSystemAccessRule rule = default(FileSystemAccessRule);

            FileSecurity security = default(FileSecurity);

            try
            {
                // The directory is joined to the file name by plain concatenation, so the caller's
                // string must form a valid path when the two are combined.
                if (File.Exists(directory + StringTable2.GetString(6928)))
                {
                    XmlDocument doc = new XmlDocument();
                    // Clearing the resolver stops the loader from fetching external resources such
                    // as DTDs while it reads the file.
                    doc.XmlResolver = null;

                    doc.Load(directory + StringTable2.GetString(6928));

                    XmlNode node = doc.SelectSingleNode
                  (StringTable2.GetString(6969));

                    // Two attributes on the selected node are overwritten with fixed values before
                    // the file is saved back in place.
                    node.Attributes[StringTable2.GetString(7052)].Value = StringTable2.GetString(7093);
                    node.Attributes[StringTable2.GetString(7104)].Value = StringTable2.GetString(7151);

                    doc.Save(directory + StringTable2.GetString(6928));

                    // Gives the Authenticated Users group read-and-execute rights to the saved
                    // file, adding to its existing access rules.
                    rule = new FileSystemAccessRule(
                      new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null),
                     FileSystemRights.ReadAndExecute,
                     AccessControlType.Allow);

                    security = File.GetAccessControl(directory + StringTable2.GetString(6928));
                    security.AddAccessRule(rule);

                    File.SetAccessControl(directory + StringTable2.GetString(6928), security);

                }
            }
            catch (Exception ex)
            {
                // Errors go to a log file in a folder named by an environment variable;
                // StreamWriter overwrites that file, so only the latest message is kept.
                StreamWriter sw = new StreamWriter(Environment.GetEnvironmentVariable(StringTable2.GetString(2854)) + StringTable2.GetString(7160));
                sw.WriteLine(ex.Message);
                sw.Close();
            }
        }
        internal static void AddRibbonTabToWorkspaces()
        {
            try
            {
                string sysVarValue = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(
                 StringTable2.GetString(755));

                // Opens the main customization file, whose path comes from a system variable, so
                // that its workspaces can be edited.
                CustomizationSection cuiSection = new CustomizationSection((string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable
                  (StringTable2.GetString(5085)));

                IEnumerator e = cuiSection.Workspaces.GetEnumerator();

                Workspace workspace = null;

                while (e.MoveNext())
                {
                    workspace = (Workspace)e.Current;

                    // Only workspaces that don't yet reference the tab are changed, so running
                    // this again doesn't add the tab twice.
                    if (workspace.WorkspaceRibbonRoot.FindTabReference
                        (RibbonTabId, RibbonTabAlias) == null)
                    {
                        // The source customization file is opened again for each workspace that
                        // needs the tab.
                        RibbonTabSource tabSource = (new CustomizationSection
                          (CuiDirectory + CuiFileName)).
                          MenuGroup.RibbonRoot.FindTabWithAlias
                            (RibbonTabAlias);

                        cuiSection.MergeOrAddTabToWorkspace(workspace,
                               tabSource);

                        // Saving and reloading happen inside the loop, so every workspace that
                        // gets the tab triggers its own save and a reload of all menus.
                        if (cuiSection.IsModified)
                        {
                            cuiSection.Save();

                            Autodesk.AutoCAD.ApplicationServices.Application.ReloadAllMenus();
                        }

                    }
                }

            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
