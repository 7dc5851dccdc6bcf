/*
 * Checks the two new-password entries against each other before any call; only a match reaches the
 * profile service, whose result either leaves the page or shows the first error.
 */
using System.Windows;
using System.Windows.Controls;
using FluentResults;

namespace App.Ui
{
    /// <summary>
    /// The settings page that changes the signed-in user's password: the old one, the new one
    /// twice.
    /// </summary>
    public sealed partial class PasswordPage : Page
    {
        public PasswordPage()
        {
            InitializeComponent();
            okButton.Content = StringExtensions.Localize(StringTable.Get(-2033469842));
        }

        private async void OnOkClick(object sender, RoutedEventArgs e)
        {
            // On a mismatch both new-password boxes are cleared and nothing is sent; the old
            // password stays typed.
            if (newPasswordBox.Password != confirmPasswordBox.Password)
            {
                newPasswordBox.Clear();
                confirmPasswordBox.Clear();
                return;
            }
            Result result = await ServiceLocator2.GetLogger().ChangePasswordAsync(oldPasswordBox.Password, newPasswordBox.Password);
            if (result.IsSuccess)
            {
                // Success reuses the back handler, so the page stays open when there is nothing to
                // go back to.
                OnBackClick(sender, e);
                return;
            }
            // A failed result with no errors shows an empty status.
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
