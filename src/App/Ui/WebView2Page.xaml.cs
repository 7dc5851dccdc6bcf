/*
 * Hosts a WebView2 browser in a page and keeps static flags, shared by every instance, for the
 * last address navigated to and for pending load or redirect states. On load the browser goes to
 * one of two fixed addresses, chosen by IsRedirectRequested. The back button steps back through
 * the page's navigation history, or shows a message when there is none.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;

namespace App.Ui
{
    public sealed partial class BrowserPage2 : Page
    {
        /// <summary>
        /// Static, so these values outlive any one page and are visible to every instance and to
        /// other code.
        /// </summary>
        public static bool IsLoadPending = false;
        public static string LastUrl = null;
        public static bool IsRedirectPending = false;
        public static bool IsRedirectRequested = false;
        public static string PendingMessage = string.Empty;

        private IUserProfileService profileService = ServiceLocator2.GetLogger();

        public BrowserPage2()
        {
            InitializeComponent();
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            this.NavigateBack();
        }

        private void NavigateBack()
        {
            // CanGoBack is false when the hosting navigation has no earlier entry.
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            else
            {
                MessageBox.Show(StringTable.bti(-2033514683));
            }
        }

        /// <summary>
        /// Keeps the address the browser is going to, and marks a load under way.
        /// </summary>
        private void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            LastUrl = e.Uri;
            IsLoadPending = true;
        }

        /// <summary>
        /// IsRedirectRequested is read but not cleared here, so later loads take the same branch
        /// until other code resets it.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (IsRedirectRequested)
            {
                IsRedirectPending = false;
                Browser.Source = new Uri(StringTable.bti(-2033515280));
            }
            else
            {
                IsLoadPending = false;
                Browser.Source = new Uri(StringTable.bti(-2033515084));
            }
        }
    }
}
