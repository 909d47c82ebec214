/*
 * Shows a window with a command list view, holds a string collection set by the caller, and
 * exposes the selected item's text and index.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;
using System.Security;
using System.IO.Ports;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Controls
{
    /// <summary>
    /// Interaction logic for lvLispCommands.xaml
    /// </summary>
    public partial class lvLispCommands : Window
    {
        private System.Collections.Specialized.StringCollection _DataSource;

        #region Constructor

        public lvLispCommands()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// The setter only stores the reference, so later changes the caller makes to the
        /// collection are visible through this property.
        /// </summary>
        public System.Collections.Specialized.StringCollection DataSource
        {
            get
            {
                return _DataSource; 
            }
            set
            {
                _DataSource = value;
            }
        } 
        public string CommandName 
        {
            get {
                // Needs a selection first: ToString is called directly on SelectedValue.
                return CommandListView.SelectedValue.ToString();
            
            }
        }

        public int SelectedIndex
        {
            get
            {
                // Per WPF Selector behaviour, this is -1 when nothing is selected.
                return CommandListView.SelectedIndex;

            }
        }

        #endregion

        #region Windows Event

       
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }

       
        #endregion

     
    }
}
