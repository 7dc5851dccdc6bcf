using System.Windows;
using System.Windows.Controls;

namespace App.Ui
{
    /// <summary>
    /// The first step of opening an account from the login page: the user agrees to the terms and
    /// goes on to the sign-up web page (WebViewPage in Register mode).
    /// </summary>
    public sealed partial class ConsentPage : Page
    {
        public ConsentPage()
        {
            InitializeComponent();
        }

        private void OnAgreeChanged(object sender, RoutedEventArgs e)
        {
            continueButton.IsEnabled = agreeBox.IsChecked == true;
        }

        private void OnContinueClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new WebViewPage(PageMode.Register));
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
