using System.Windows;
using System.Windows.Controls;

namespace Brasatro.Talsavio.Licensing.AutoCAD.melraTo
{
    /// <summary>
    /// A licence-key box, a Register button that sends the key to the licence server, and the
    /// server's answer.
    /// </summary>
    internal class RegisterWindow : Window
    {
        /// <summary>The window whose Register button is hooked, until Unhook.</summary>
        private static RegisterWindow _hooked;

        private readonly TextBox _keyBox = new TextBox();
        private readonly TextBlock _answer = new TextBlock();
        private readonly Button _registerButton = new Button();
        private bool _closeOnRegistration;

        private RegisterWindow()
        {
            _registerButton.Content = "Register";
            _registerButton.IsDefault = true;
            _registerButton.Margin = new Thickness(0, 6, 0, 6);
            _keyBox.MinWidth = 320;
            _answer.TextWrapping = TextWrapping.Wrap;

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(10);
            panel.Children.Add(new Label { Content = "Licence key:" });
            panel.Children.Add(_keyBox);
            panel.Children.Add(_registerButton);
            panel.Children.Add(_answer);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        internal static RegisterWindow Open(string title, bool closeOnRegistration)
        {
            Unhook();
            _hooked = new RegisterWindow();
            _hooked.Title = title;
            _hooked._closeOnRegistration = closeOnRegistration;
            _hooked._registerButton.Click += RegisterButton_Click;
            return _hooked;
        }

        internal static void Unhook()
        {
            if (_hooked == null)
                return;
            _hooked._registerButton.Click -= RegisterButton_Click;
            _hooked = null;
        }

        private static void RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            string message;
            bool registered = InitializeLicense.Register(_hooked._keyBox.Text, out message);
            _hooked._answer.Text = message;
            if (registered && _hooked._closeOnRegistration)
                _hooked.DialogResult = true;
        }
    }
}
