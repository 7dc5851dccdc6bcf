/*
 * Modal confirm dialog whose title and message come from the string table or from the caller, with
 * localized button captions. Both buttons close the window by setting DialogResult to true, so
 * callers must read IsConfirmed to learn the choice.
 */
using System.Windows;

namespace App.Ui
{
    public sealed partial class ConfirmDialog : Window
    {
        /// <summary>
        /// Set only by the two button handlers; stays false if the window is closed any other way.
        /// </summary>
        public bool IsConfirmed;

        public ConfirmDialog()
        {
            this.InitializeComponent();
            this.TitleTextBlock.Text = StringTable.Get(-2033459295);
            this.MessageTextBlock.Text = StringTable.Get(-2033459305);
            this.LocalizeButtons();
        }

        public ConfirmDialog(string title, string message)
        {
            this.InitializeComponent();
            this.TitleTextBlock.Text = title;
            this.MessageTextBlock.Text = message;
            this.LocalizeButtons();
        }

        private void LocalizeButtons()
        {
            this.CancelButton.Content = StringExtensions.Localize(StringTable.Get(-2033468703));
            this.ConfirmButton.Content = StringExtensions.Localize(StringTable.Get(-2033469842));
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.IsConfirmed = false;
            // Setting DialogResult closes the window, which works only if it was opened with
            // ShowDialog.
            this.DialogResult = true;
        }

        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            this.IsConfirmed = true;
            this.DialogResult = true;
        }
    }
}
