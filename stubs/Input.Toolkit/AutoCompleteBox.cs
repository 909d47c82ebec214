// Stand-in for the WPF Toolkit's AutoCompleteBox (assembly System.Windows.Controls.Input.Toolkit),
// which no package registry here serves. It is a plain editable text box: typing raises TextChanged
// and Populating, the handler fills ItemsSource, and PopulateComplete opens the drop-down that
// offers those items.
namespace System.Windows.Controls
{
    public delegate void PopulatingEventHandler(object sender, PopulatingEventArgs e);

    public class PopulatingEventArgs : RoutedEventArgs
    {
    }

    public class AutoCompleteBox : ComboBox
    {
        public AutoCompleteBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            AddHandler(Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnEditTextChanged));
        }

        public event RoutedEventHandler TextChanged;

        public event PopulatingEventHandler Populating;

        public void PopulateComplete()
        {
            IsDropDownOpen = HasItems && IsKeyboardFocusWithin;
        }

        private void OnEditTextChanged(object sender, TextChangedEventArgs e)
        {
            TextChanged?.Invoke(this, e);
            Populating?.Invoke(this, new PopulatingEventArgs());
        }
    }
}
