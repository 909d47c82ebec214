namespace AutoCadMenu {
    internal class MenuFolderEventArgs : System.EventArgs {
        
        private string menuFolder;
        
        internal MenuFolderEventArgs() {
        }
        internal string MenuFolder {
            get {
                return this.menuFolder;
            }
            set {
                this.menuFolder = value;
            }
        }
    }
}
