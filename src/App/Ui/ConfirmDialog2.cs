using System.Windows;

namespace App.Ui
{
    /// <summary>
    /// A confirmation with a title and a message. Choice is 0 after Confirm and 1 after Cancel;
    /// both close the dialog with DialogResult true.
    /// </summary>
    public sealed partial class ConfirmDialog2 : Window
    {
        public int Choice = 1;

        public ConfirmDialog2(string title, string message)
        {
            InitializeComponent();
            TitleTextBlock.Text = title;
            MessageTextBlock.Text = message;
            ConfirmButton.Content = StringExtensions.Localize(StringTable.Get(-2033469842));
            CancelButton.Content = StringExtensions.Localize(StringTable.Get(-2033468703));
        }

        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            Choice = 0;
            DialogResult = true;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Choice = 1;
            DialogResult = true;
        }
    }
}
