// Stand-in for the Microsoft.Toolkit.Wpf.UI.Controls.WebView package, which the registry does not
// serve: the WebView the program's pages place, holding the served WebView2 control and handing
// on to it the two members the program uses, the address to show and the navigation-starting event.
using System;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace Microsoft.Toolkit.Wpf.UI.Controls
{
    public class WebView : Decorator
    {
        private readonly WebView2 browser = new WebView2();

        public WebView()
        {
            Child = browser;
            browser.NavigationStarting += (sender, e) => NavigationStarting?.Invoke(this, e);
        }

        /// <summary>Raised before each navigation; the handler may cancel it.</summary>
        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;

        /// <summary>The address shown; setting it navigates there.</summary>
        public Uri Source
        {
            get => browser.Source;
            set => browser.Source = value;
        }
    }
}
