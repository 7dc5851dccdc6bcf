/*
 * A modal message window with a headline and a detail text, closed by its button with a true
 * dialog result. The constructors fill in the texts they are given, use the localized
 * "Confirmation" when no headline is passed, and always label the button with the localized "OK".
 */
namespace App.Ui
{
    using System.Windows;


    public sealed partial class MessageDialog : Window
    {
      
        public MessageDialog()
        {
            InitializeComponent();
            this.SetMessage(StringExtensions.Localize("Confirmation"));
            this.cancelButton.Content = StringExtensions.Localize("OK");
        }

        public MessageDialog(string detail)
        {
            InitializeComponent();
            this.detailText.Text = detail;
            this.SetMessage(StringExtensions.Localize("Confirmation"));
            this.cancelButton.Content = StringExtensions.Localize("OK");
        }

        public MessageDialog(string message, string detail)
        {
            InitializeComponent();
            this.SetMessage(message);
            this.detailText.Text = detail;
            this.cancelButton.Content = StringExtensions.Localize("OK");
        }

        public void SetMessage(string message)
        {
            this.messageText.Text = message;
        }

        /// <summary>
        /// Changing the detail font size also resets the window width to 320, overriding any
        /// earlier SetWidth call.
        /// </summary>
        public void SetFontSize(double size)
        {
            this.detailText.FontSize = size;
            this.SetWidth(320);
        }

        public void SetWidth(int width)
        {
            this.Width = width;
        }

        public void SetDetail(string detail)
        {
            this.detailText.Text = detail;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult throws unless the window was opened with ShowDialog, so the
            // catch falls back to a plain Close.
            try
            {
                this.DialogResult = true;
            }
            catch
            {
                Close();
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = true;
            }
            catch
            {
                Close();
            }
        }
    }
}
