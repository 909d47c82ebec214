namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Properties {
    

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        public Settings() {
            this.SettingChanging += this.SettingChangingEventHandler;
            this.SettingsSaving += this.SettingsSavingEventHandler;
        }
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string Folder {
            get {
                return ((string)(this["Folder"]));
            }
            set {
                this["Folder"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.FileCollection FileCollection {
            get {
                return ((global::BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.FileCollection)(this["FileCollection"]));
            }
            set {
                this["FileCollection"] = value;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool SaveOnClose {
            get {
                return ((bool)(this["SaveOnClose"]));
            }
            set {
                this["SaveOnClose"] = value;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool ExitOnFinish {
            get {
                return ((bool)(this["ExitOnFinish"]));
            }
            set {
                this["ExitOnFinish"] = value;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommands Commands {
            get {
                return ((global::BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommands)(this["Commands"]));
            }
            set {
                this["Commands"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCollection ScriptCollection {
            get {
                return ((global::BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCollection)(this["ScriptCollection"]));
            }
            set {
                this["ScriptCollection"] = value;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection FileList {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["FileList"]));
            }
            set {
                this["FileList"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection SelectedFileList {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["SelectedFileList"]));
            }
            set {
                this["SelectedFileList"] = value;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.toolmaker.example/updates/melraTo.txt")]
        public string UpdateAddress {
            get {
                return ((string)(this["UpdateAddress"]));
            }
            set {
                this["UpdateAddress"] = value;
            }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IncludeLispCommands {
            get {
                return ((bool)(this["IncludeLispCommands"]));
            }
            set {
                this["IncludeLispCommands"] = value;
            }
        }
    }
}
