/*
 * Shows a dialog that prompts for an update. The constructor loads the XAML, fills localized text
 * into the message and three buttons, then hides the update button. Click handlers open web
 * addresses through the shell, and confirm closes the dialog with a true result.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Ui
{
    public sealed partial class UpdatePromptWindow : Window
    {
        public UpdatePromptWindow()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates the named controls these methods
            // write to.
            start_config();
            DefaultLanguage();
        }

        private void start_config()
        {
            messageText.Text = StringExtensions.Localize(StringTable.bti(-2033473607));

            siteButton.Content = StringExtensions.Localize(StringTable.bti(-2033472760));
            docsButton.Content = StringExtensions.Localize(StringTable.bti(-2033471781));
            updateButton.Content = StringExtensions.Localize(StringTable.bti(-2033470311));
        }

        private void DefaultLanguage()
        {
            // Hidden keeps the button's layout space, unlike Collapsed.
            updateButton.Visibility = Visibility.Hidden;
        }

        private void openSite(object sender, RoutedEventArgs e)
        {
            // UseShellExecute set to true hands the string to the shell, so an address opens with
            // its registered handler instead of being run as an executable.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.bti(-2033506492)) { UseShellExecute = true });
        }
        private void openDocs(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.bti(-2033506424)) { UseShellExecute = true });
        }

        private async void openUpdate(object sender, RoutedEventArgs e)
        {
            // The token is awaited first, so the address is built and opened only after it
            // arrives.
            string accesstoken = await ServiceLocator2.GetLogger().GetWebTokenAsync();
            // The address joins the server root, string-table pieces, the access token and the
            // version string in this order.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(AppPaths.ServerRoot + StringTable.bti(-2033506518) + accesstoken + StringTable.bti(-2033506440) + AppPaths.VersionString + StringTable.bti(-2033506456) + StringTable.bti(-2033475362) + StringTable.bti(-2033506471) + StringTable.bti(-2033452988)) { UseShellExecute = true });
        }

        private void confirm(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }

    }

}
