/*
 * A page hosting a WebView2 control that loads an address built from caller-supplied pieces. Both
 * navigation methods create an environment whose user data lives in the app data folder and wait
 * for the control to initialize. They then set the user agent to the base folder name and assign
 * the source. NavigateAsync puts a viewer query between prefix and suffix, while
 * NavigateDirectAsync joins them as they are.
 */
namespace App.Ui
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Microsoft.Web.WebView2.Core;

    public sealed partial class BrowserPage : Page
    {
        private IUserProfileService userProfileService = ServiceLocator2.GetLogger();

        public BrowserPage()
        {
            this.InitializeComponent();
        }

        public BrowserPage(string title)
        {
            this.InitializeComponent();
            this.titleText.Text = title;
        }

        /// <summary>
        /// Callers cannot await this async void method, so the source is assigned some time after
        /// the call returns.
        /// </summary>
        public async void NavigateAsync(string prefix, string suffix)
        {
            string userDataFolder = AppPaths.AppDataPath;
            var environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null);
            await this.webView.EnsureCoreWebView2Async(environment);
            this.webView.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
            this.webView.Source = new Uri(prefix + this.BuildViewerQuery() + suffix);
        }

        public async void NavigateDirectAsync(string prefix, string suffix)
        {
            string userDataFolder = AppPaths.AppDataPath;
            var environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null);
            await this.webView.EnsureCoreWebView2Async(environment);
            this.webView.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
            this.webView.Source = new Uri(prefix + suffix);
        }

        /// <summary>
        /// Joins the access token from userProfileService, "/?d=", the version string and a fixed
        /// parameter and fragment tail.
        /// </summary>
        private string BuildViewerQuery() => string.Format("{0}{1}{2}{3}", this.userProfileService.GetAccessToken(), "/?d=", AppPaths.VersionString, "&l=eng&t=0&g=0&b=0&p=#viewer.htm!!visible,sidebarno,vpad");

        #region Event Handler

        private async void OnBackClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
                else
                {
                    MessageBox.Show("Can't go back a page!");
                }
            }
            catch { }
        }

        #endregion
    }
}
