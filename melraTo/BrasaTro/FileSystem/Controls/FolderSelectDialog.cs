using System.Windows.Forms;

namespace BrasaTro.FileSystem.Controls
{
    /// <summary>
    /// Lets the user pick a folder, over Windows Forms' folder browser.
    /// </summary>
    public class FolderSelectDialog
    {
        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        /// <summary>The folder picked; set only when ShowDialog returns true.</summary>
        public string Directory { get; private set; }

        public bool ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Title;
                dialog.SelectedPath = InitialDirectory;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                Directory = dialog.SelectedPath;
                return true;
            }
        }
    }
}
