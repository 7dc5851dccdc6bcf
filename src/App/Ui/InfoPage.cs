using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using valtara.Business.User.Model;

namespace App.Ui
{
    /// <summary>
    /// Shows a page of the book service (Subtitle is its path under the server root) under a
    /// title, for the login page's manual, privacy, terms and about links and the profile page's
    /// account links (Notes holds the user the link is for).
    /// </summary>
    public sealed partial class InfoPage : Page
    {
        /// <summary>
        /// A stored sign-in token; when set, the login page signs in with it as it loads.
        /// </summary>
        public static string DefaultTitle;

        /// <summary>
        /// Set when an account link has been made; the profile page reports it once and clears it.
        /// </summary>
        public static bool IsVerbose;

        public string Subtitle;

        internal UserModel Notes;

        public InfoPage()
        {
            InitializeComponent();
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            titleText.Text = Title;
            var environment = await CoreWebView2Environment.CreateAsync(null, AppPaths.AppDataPath, null);
            await webView.EnsureCoreWebView2Async(environment);
            webView.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
            webView.Source = new Uri(AppPaths.ServerRoot + Subtitle);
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
