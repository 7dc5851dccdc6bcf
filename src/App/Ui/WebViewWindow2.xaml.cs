/*
 * Window that hosts a WebView2 control and navigates to a full address or to a base address joined
 * to a path. The first navigation creates the browser environment, then every navigation sets a
 * custom user agent and assigns the source. Unloading tries to suspend the browser and, if that
 * raises a COM error, blanks the page instead.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace App.Ui
{
    public sealed partial class WebViewWindow2 : Window
    {
        /// <summary>
        /// An empty title keeps the title set in markup.
        /// </summary>
        public WebViewWindow2(string title = "")
        {
            this.InitializeComponent();
            if (!title.IsEmpty<char>())
            {
                Title = title;
            }
        }

        public void Navigate(string address)
        {
            Uri uri = new(address);
            NavigateToUri(uri);
        }

        public void NavigateCombined(string baseAddress, string path)
        {
            // No separator is inserted, e.g. base "a/b" and path "c" give "a/bc"; the result must
            // be absolute or the Uri constructor throws.
            Uri uri = new(baseAddress + path);
            NavigateToUri(uri);
        }

        /// <summary>
        /// Being async void, this returns to the caller at the first await, and its exceptions
        /// cannot be caught by the caller.
        /// </summary>
        private async void NavigateToUri(Uri uri)
        {
            // Browser data is stored under AppPaths.AppDataPath. The control takes its environment
            // once; a later call navigates the control it already has.
            if (this.WebView.CoreWebView2 == null)
            {
                CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, AppPaths.AppDataPath, null);
                await this.WebView.EnsureCoreWebView2Async(environment);
            }
            this.WebView.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
            this.WebView.Source = uri;
        }

        private async void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (this.WebView.CoreWebView2 == null)
            {
                return;
            }
            try
            {
                await this.WebView.CoreWebView2.TrySuspendAsync();
            }
            catch (COMException)
            {
                this.WebView.NavigateToString(string.Empty);
            }
        }
    }
}
