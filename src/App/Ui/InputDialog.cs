using System.Windows;

namespace App.Ui
{
    /// <summary>
    /// Asks for one line of text, or for a secret when ShowSecretInput is called before the dialog
    /// is shown. OK closes it with DialogResult true, Cancel with false.
    /// </summary>
    public sealed partial class InputDialog : Window
    {
        public InputDialog(string title, string prompt, Window owner)
        {
            InitializeComponent();
            Title = title;
            PromptText.Text = prompt;
            Owner = owner;
            OkButton.Content = StringExtensions.Localize(StringTable.Get(-2033469842));
            CancelButton.Content = StringExtensions.Localize(StringTable.Get(-2033468703));
        }

        public void ShowSecretInput()
        {
            InputBox.Visibility = Visibility.Collapsed;
            SecretBox.Visibility = Visibility.Visible;
        }

        public string GetInputText()
        {
            return InputBox.Text;
        }

        public string GetSecret()
        {
            return SecretBox.Password;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
