/*
 * Shows the given agreements as one generated HTML page in a WebView2 inside a modal dialog, and
 * defines a converter that maps a file path to 0 when the file exists and 140 otherwise. The
 * constructor sets the localized texts, then starts the WebView2 setup without waiting. Once the
 * browser core exists, the page is built and loaded. The accept and cancel buttons end the dialog
 * through DialogResult, and closing the window disposes the WebView2.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Linq;
using System.Net;
using Microsoft.Web.WebView2.Core;
using valtara.Business.Consent.Model;

namespace App.Ui
{
    public sealed partial class AgreementWindow : Window
    {
        public AgreementWindow(AgreementData[] agreements)
        {
            this.InitializeComponent();
            this.SetUiText();
            this.InitializeWebView(agreements);
        }

        /// <summary>
        /// Set Ui text
        /// </summary>
        private void SetUiText()
        {
            Title = StringExtensions.Localize(StringTable.bti(-2033472733)) + "";

            this.AcceptButton.Content = StringExtensions.Localize(StringTable.bti(-2033468948));
            this.CancelButton.Content = StringExtensions.Localize(StringTable.bti(-2033468703));
        }

        /// <summary>
        /// Being async void, the constructor returns before the browser is ready; ShowAgreements
        /// runs only after EnsureCoreWebView2Async completes, because CoreWebView2 is null before
        /// then. Browser user data is kept under AppPaths.AppDataPath.
        /// </summary>
        private async void InitializeWebView(AgreementData[] agreements)
        {
            var environment = await CoreWebView2Environment.CreateAsync(null, AppPaths.AppDataPath);
            await this.WebView.EnsureCoreWebView2Async(environment);
            this.ShowAgreements(agreements);
        }

        #region WebView2
        /// <summary>
        /// Builds the page in two passes over the same array: first an entry per agreement with its
        /// id and HTML-encoded name, then a section per agreement with id, encoded name and
        /// description. The values 400 and 1d fill the first template.
        /// </summary>
        private void ShowAgreements(AgreementData[] agreements)
        {
            string html = string.Format(StringTable.bti(-2033502032), 400, 1d);
            html += StringTable.bti(-2033502007);
            html += StringTable.bti(-2033501820);
            foreach (var item in agreements)
            {
                html += string.Format(StringTable.bti(-2033501693), item.agreement_id, WebUtility.HtmlEncode(item.agreement_name));
            }
            html += StringTable.bti(-2033501632);
            html += StringTable.bti(-2033501518);
            foreach (var item in agreements)
            {

                html += string.Format(StringTable.bti(-2033501493), item.agreement_id) + WebUtility.HtmlEncode(item.agreement_name) + StringTable.bti(-2033501327) + item.agreement_description;
            }
            html += StringTable.bti(-2033501338);
            // Set before NavigateToString so the generated page loads with this user agent.
            this.WebView.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
            this.WebView.CoreWebView2.NavigateToString(html);
        }
        #endregion

        #region on button click event

        /// <summary>
        /// On a window shown with ShowDialog, setting DialogResult closes it and hands false to the
        /// caller; accept does the same with true.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        #endregion


        private void OnClosing(object sender, CancelEventArgs e)
        {
            this.WebView.Dispose();
        }
    }

    public sealed class FileExistsConverter : IValueConverter
    {
        public FileExistsConverter() { }

        #region Converter
        /// <summary>
        /// Null, empty or missing file gives 140 and an existing file gives 0; for example, a path
        /// to a deleted file yields 140. The value must be a string or null, or the cast throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            #region hide detail
            string path = (string)value;
            if (path == null || path.IsEmpty())
            {
                return 140;
            }

            if (!System.IO.File.Exists(path))
            {
                return 140;
            }
            #endregion
            return 0;
        }

        /// <summary>
        /// One-way only: always returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
