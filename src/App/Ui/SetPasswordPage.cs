using System.Windows;
using System.Windows.Controls;
using FluentResults;

namespace App.Ui
{
    /// <summary>
    /// The settings page that sets a password by mail: the service sends the user's address a link
    /// to set a new one.
    /// </summary>
    public sealed partial class SetPasswordPage : Page
    {
        public SetPasswordPage()
        {
            InitializeComponent();
            okButton.Content = StringExtensions.Localize(StringTable.Get(-2033469842));
            emailBox.Text = ServiceLocator2.GetLogger().GetCurrentUser().Email;
        }

        private async void OnOkClick(object sender, RoutedEventArgs e)
        {
            Result result = await ServiceLocator2.GetLogger().RequestNewPasswordAsync(emailBox.Text);
            if (result.IsSuccess)
            {
                OnBackClick(sender, e);
                return;
            }
            statusText.Text = result.Errors.Count > 0 ? result.Errors[0].Message : string.Empty;
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
    }
}
