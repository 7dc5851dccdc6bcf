using System.ComponentModel;
using System.Windows;

namespace App.Ui
{
    /// <summary>
    /// A small busy window with one line of status, shown while the login page signs in.
    /// </summary>
    public sealed partial class StatusWindow : Window
    {
        public StatusWindow()
        {
            InitializeComponent();
        }

        public void SetMessage(string message)
        {
            messageText.Text = message;
        }

        /// <summary>
        /// Closing only hides the window, so the login page can show the same one again.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }
    }
}
