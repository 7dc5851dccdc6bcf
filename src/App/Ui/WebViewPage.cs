/*
 * Page hosting a WebView2 browser whose handling of web results depends on the PageMode given at
 * construction. On load the browser gets its own environment with user data under
 * AppPaths.AppDataPath and a fixed user agent. Each navigation start is checked against
 * string-table markers: one marker pair means the URI carries two values, which are cut out and
 * sent to RemoteLoginAsync, whose result leads to a fresh MainPage, a token reset or an error
 * dialog. Two other markers show a message and go back.
 */
using System.Windows;
using System.Windows.Controls;
using FluentResults;
using valtara.Business;
using valtara.Business.User.Model;
using Microsoft.Web.WebView2.Core;

namespace App.Ui;

public sealed partial class WebViewPage : Page
{
	private PageMode mode;

	private IUserProfileService userProfileService = ServiceLocator2.GetLogger();

	private IBookStore bookStore = ServiceLocator2.GetDataService();

	public WebViewPage(PageMode mode)
	{
		this.mode = mode;
		InitializeComponent();
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		SetupWebView();
	}

	private async void SetupWebView()
	{
		CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, AppPaths.AppDataPath, null);
		// CoreWebView2 is null until EnsureCoreWebView2Async completes, so the user agent can only
		// be set afterwards.
		await WebView.EnsureCoreWebView2Async(environment);
		WebView.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
	}

	private void OnBackClicked(object sender, RoutedEventArgs e)
	{
		if (NavigationService.CanGoBack)
		{
			NavigationService.GoBack();
		}
	}

	private async void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
	{
		string uri = string.Empty;
		if (e.Uri != null)
		{
			uri = e.Uri.ToString();
		}
		if (uri.Contains(StringTable.bti(-2033509311)) && uri.Contains(StringTable.bti(-2033509199)))
		{
			string firstValue = string.Empty;
			string secondValue = string.Empty;
			if (uri.Contains(StringTable.bti(-2033509215)))
			{
				// Drops everything before the first marker plus 9 characters; the first value is
				// the text up to the separator, and the second starts 14 characters after the
				// separator begins, so a separator at index 5 gives characters 0 to 4 and text
				// from index 19.
				uri = uri.Substring(uri.IndexOf(StringTable.bti(-2033509311)) + 9);
				firstValue = uri.Substring(0, uri.IndexOf(StringTable.bti(-2033509215)));
				secondValue = uri.Substring(uri.IndexOf(StringTable.bti(-2033509215)) + 14);
			}
			else if (uri.Contains(StringTable.bti(-2033509236)))
			{
				uri = uri.Substring(uri.IndexOf(StringTable.bti(-2033509311)) + 9);
				firstValue = uri.Substring(0, uri.IndexOf(StringTable.bti(-2033509236)));
				// This separator skips 10 characters instead. If neither separator is present,
				// both values stay empty and are still passed to RemoteLoginAsync.
				secondValue = uri.Substring(uri.IndexOf(StringTable.bti(-2033509236)) + 10);
			}
			Result result = await userProfileService.RemoteLoginAsync(firstValue, secondValue);
			if (result.IsSuccess)
			{
				// The refresh finishes before this page goes back and a new MainPage is shown.
				await bookStore.RefreshAsync(false);
				OnBackClicked(null, null);
				MainPage mainPage = new MainPage();
				NavigationService.Navigate(mainPage);
			}
			else if (((Failure)result.Errors[0]).Code == Failure.ErrorCodes.CodeMinus101)
			{
				await userProfileService.SaveEncTokenAsync((string)null);
				userProfileService.GetAccessToken();
				((MainWindow2)Application.Current.MainWindow).NavigateWithDialogAsync();
			}
			else
			{
				FailureWithValue<UserLoginModel> failure = (FailureWithValue<UserLoginModel>)result.Errors[0];
				MessageDialog dialog = new MessageDialog
				{
					Owner = Window.GetWindow(this)
				};
				dialog.SetDetail(failure.Message);
				dialog.ShowDialog();
			}
			// Cookies are cleared after every outcome of the login attempt, so the next attempt in
			// this browser starts without the old session.
			if (sender is Microsoft.Web.WebView2.Wpf.WebView2 webView)
			{
				webView.CoreWebView2.CookieManager.DeleteAllCookies();
			}
		}
		else if (uri.Contains(StringTable.bti(-2033509121)))
		{
			MessageDialog dialog = new MessageDialog();
			dialog.Owner = (MainWindow2)Application.Current.MainWindow;
			// The message depends on the page mode: Register, PasswordReset, or any other mode.
			if (mode == PageMode.Register)
			{
				dialog.SetDetail(StringTable.bti(-2033509141));
			}
			else if (mode == PageMode.PasswordReset)
			{
				dialog.SetDetail(StringTable.bti(-2033509168));
			}
			else
			{
				dialog.SetDetail(StringTable.bti(-2033509079));
			}
			dialog.ShowDialog();
			NavigationService.GoBack();
		}
		else if (uri.Contains(StringTable.bti(-2033509093)))
		{
			MessageDialog dialog = new MessageDialog
			{
				Owner = (MainWindow2)Application.Current.MainWindow
			};
			dialog.SetDetail(StringTable.bti(-2033509114));
			dialog.ShowDialog();
			NavigationService.GoBack();
		}
	}
}
