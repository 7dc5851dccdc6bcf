using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FluentResults;
using valtara.Business;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService.StoreAPI.Response;

namespace App.Ui
{
	public sealed partial class LoginPage : Page, System.Windows.Markup.IComponentConnector
	{
		public static bool IsBusy;

		private IUserProfileService userService = ServiceLocator2.GetLogger();
		private IBookStore bookStore = ServiceLocator2.GetDataService();
		private ProgressWindow statusWindow = new ProgressWindow();
		private int timeSyncAttempts;
		private int resetClickCount;
		private SchemaMigrator schemaMigrator = ServiceLocator.GetNavigationService();
		internal Button DetailsButton;
		internal Rectangle AccentRectangle;
		internal TextBlock TitleText;
		internal Border FirstTabBorder;
		internal TextBlock FirstTabText;
		internal Border SecondTabBorder;
		internal TextBlock SecondTabText;
		internal StackPanel WelcomePanel;
		internal Button ShowLoginButton;
		internal Button ManualButton;
		internal TextBlock WelcomeHeading;
		internal Button PrivacyButton;
		internal TextBlock PrivacyText;
		internal Button TermsButton;
		internal TextBlock TermsText;
		internal Button AboutButton;
		internal TextBlock AboutText;
		internal TextBlock SubtitleText;
		internal Button HelpButton;
		internal StackPanel LoginPanel;
		internal Button BackButton;
		internal TextBlock UserLabel;
		internal TextBox UsernameBox;
		internal TextBlock PasswordLabel;
		internal PasswordBox PasswordInput;
		internal Button LoginButton;
		internal Button ReloadButton;
		internal Button ServerInfoButton;
		internal Grid RootGrid;
		internal Button ClearCacheButton;
		private bool _contentLoaded;

		public LoginPage()
		{
			InitializeComponent();
			InitializeView();
			AppHelpers.EnsureRegistryId();
		}

		private void InitializeView()
		{
			ApplyLocalizedText();
			WelcomePanel.Visibility = Visibility.Visible;
			LoginPanel.Visibility = Visibility.Collapsed;
			if (userService.GetCurrentUser() != null)
			{
				int languageMode = userService.GetCurrentUser().LanguageMode;
				UpdateLanguageTabs(languageMode == 0);
			}
			ApplyLocalizedText();
			CheckForUpdatesAsync(false);
		}

		private void ApplyLocalizedText()
		{
			ShowLoginButton.Content = StringExtensions.Localize("เธเธฒเธเธฃเธฑเธเธซเธเน");
			HelpButton.Content = StringExtensions.Localize("เธเธฒเธเธเธฑเธเธเธต");
			WelcomeHeading.Text = StringExtensions.Localize("เธเนเธงเธฃเนเธกเธเธฑเธ");
			PrivacyText.Text = StringExtensions.Localize("เธเธฒเธเนเธง");
			TermsText.Text = StringExtensions.Localize("เธเธตเนเธฅเธฐเนเธกเธเนเธฅเนเธง");
			AboutText.Text = StringExtensions.Localize("เธเนเธฒเธเนเธง");
			LoginButton.Content = StringExtensions.Localize("return");
			BackButton.Content = StringExtensions.Localize("reset form");
			TitleText.Text = StringExtensions.Localize("เธเธญเธเธต");
			SubtitleText.Text = StringExtensions.Localize("เธเธฒเธเนเธเธเธฅเธฒเธ");
			ReloadButton.Content = StringExtensions.Localize("เธเธฑเธเธเธธเธเธฑเธเธชเธตเน");
			ServerInfoButton.Content = StringExtensions.Localize("contact us : line id support_official");
			UserLabel.Text = StringExtensions.Localize("email") + ":";
			PasswordLabel.Text = StringExtensions.Localize("password") + ":";
			if (AppPaths.IsFeatureEnabled)
			{
				ClearCacheButton.Content = "TEST-" + AppPaths.VersionString;
			}
			else
			{
				ClearCacheButton.Content = AppPaths.VersionString;
			}
		}

		private void ShowLoginButton_Click(object sender, RoutedEventArgs e)
		{
			WelcomePanel.Visibility = Visibility.Collapsed;
			LoginPanel.Visibility = Visibility.Visible;
			UsernameBox.Focus();
		}

		private void ManualButton_Click(object sender, RoutedEventArgs e)
		{
			InfoPage page = new InfoPage();
			page.Subtitle = "en/terms";
			page.Title = "เนเธญเธเธธเธเธฑเธเธดเธเธฒเธเนเธเนเธเธฒเธ";
			NavigationService.Navigate(page);
		}

		private void PrivacyButton_Click(object sender, RoutedEventArgs e)
		{
			InfoPage page = new InfoPage();
			page.Subtitle = "en/terms";
			page.Title = "เธเธดเธขเธฒเธกเนเธเนเธ";
			NavigationService.Navigate(page);
		}

		private void TermsButton_Click(object sender, RoutedEventArgs e)
		{
			InfoPage page = new InfoPage();
			page.Subtitle = "en/terms";
			page.Title = "เธเธฒเธฃเธเธดเธเธ เธฒเธเนเธเธชเนเธงเธเธเธธเธเธเธฅ";
			NavigationService.Navigate(page);
		}

		private void AboutButton_Click(object sender, RoutedEventArgs e)
		{
			InfoPage page = new InfoPage();
			page.Subtitle = "en/terms";
			page.Title = "เธเธธเธเธชเธพเธกเธฒเธฃเธเธ";
			NavigationService.Navigate(page);
		}

		private void HelpButton_Click(object sender, RoutedEventArgs e)
		{
			ConsentPage page = new ConsentPage();
			NavigationService.Navigate(page);
		}

		private void BackButton_Click(object sender, RoutedEventArgs e)
		{
			UsernameBox.Text = string.Empty;
			PasswordInput.Password = string.Empty;
			WelcomePanel.Visibility = Visibility.Visible;
			LoginPanel.Visibility = Visibility.Collapsed;
		}

		private async void LoginButton_Click(object sender, RoutedEventArgs e)
		{
			SetBusy(true);
			statusWindow.SetDetailText(StringExtensions.Localize("à¸à¸³à¸¥à¸±à¸à¸à¸£à¸§à¸à¸ªà¸­à¸à¸­à¸µà¹à¸¡à¸¥à¹-à¸£à¸«à¸±à¸ªà¸à¹à¸²à¸..."));
			var result = await userService.LoginAsync(UsernameBox.Text, PasswordInput.Password);
			Result result2 = result;
			if (result2.IsSuccess)
			{
				statusWindow.SetDetailText(StringExtensions.Localize("à¸à¸£à¸­à¸à¸à¹à¸­à¸¡à¸¹à¸¥à¸à¸¹à¹à¹à¸à¹à¸..."));
				await bookStore.RefreshAsync(false);
				SetBusy(false);
				CompleteLogin();
				return;
			}
			SetBusy(false);
			if (((Failure)result2.Errors[0]).Code == Failure.ErrorCodes.CodeMinus101)
			{
				await userService.SaveEncTokenAsync((string)null);
				userService.GetAccessToken();
				((MainWindow2)Application.Current.MainWindow).NavigateWithDialogAsync();
				return;
			}
			FailureWithValue<UserLoginModel> failure = (FailureWithValue<UserLoginModel>)result2.Errors[0];
			MessageDialog dialog = new MessageDialog();
			dialog.Owner = Window.GetWindow(this);
			if (failure.Code == 8)
			{
				dialog.SetDetail(StringExtensions.Localize("เนเธฅเนเธเธตเธญเนเธเธญเธธเธเธ เธฑเธเธ เธฑเธเธเธตเธเธตเนเธเธฃเนเธเธฑเธ เธเธฃเธธเธ"));
				dialog.ShowDialog();
			}
			else if (failure.Code == Failure.ErrorCodes.Code888)
			{
				CheckForUpdatesAsync(true);
			}
			else if (failure.Code == 12)
			{
				ConfirmDialog confirm = new ConfirmDialog("à¹à¸à¸à¸²à¸£à¹à¸à¹à¹à¸à¸£à¸«à¸±à¸ª", StringExtensions.Localize("à¹à¸à¸£à¸à¸£à¸°à¸à¸¸à¸­à¸µà¹à¸¡à¸¥à¹à¸?"));
				bool? flag = confirm.ShowDialog();
				if (flag.GetValueOrDefault() && confirm.IsConfirmed)
				{
					string tempToken = failure.GetValue().TempToken;
					string path = string.Format("https://store.example/en/sc/forgot-password?emailOrPhone={0}&ap={1}&av={2}&pf=mini", tempToken, "valtara", AppPaths.VersionString, "3");
					BrowserPage browser = new BrowserPage(StringExtensions.Localize("à¹à¸à¸à¸²à¸£à¹à¸à¹à¹à¸à¸£à¸«à¸±à¸ª"));
					browser.NavigateDirectAsync(AppPaths.LoginEndpoint, path);
					NavigationService.Navigate(browser);
				}
			}
			else if (failure.Code == 6 || failure.Code == 7)
			{
				dialog.SetDetail(StringExtensions.Localize("à¹à¸à¸£à¸à¸£à¸°à¸à¸¸à¸­à¸µà¹à¸¡à¸¥à¹à¹à¸à¸±à¸ªà¸à¹à¸²à¸à¹à¸à¹à¸­à¸à¹à¸à¸¥à¸?"));
				dialog.ShowDialog();
			}
			else if (failure.Code == 111)
			{
				if (timeSyncAttempts == 0)
				{
					timeSyncAttempts++;
					string serverTimeStamp = failure.GetValue().ServerTimeStamp;
					if (!serverTimeStamp.Any())
					{
						return;
					}
					await AppHelpers.DownloadPagesAsync(serverTimeStamp);
					LoginButton_Click(LoginButton, null);
				}
				else
				{
					string message = string.Format("เธฃเธฐเธเธเธเธตเนเธเธฒเธฃเธ เธฒเธเธธเธฅเนเธเธญเธฃเนเธเธดเธงเน€เธเธญเธฃเนเนเธเธธเน”เนเธฐเน€เธเธ ๐๏ธ\n\n{0}", timeSyncAttempts, failure.Message);
					dialog.SetDetail(message);
					dialog.ShowDialog();
				}
			}
			else
			{
				dialog.SetDetail(failure.Message);
				dialog.ShowDialog();
			}
		}

		private void SetBusy(bool busy)
		{
			if (busy)
			{
				LoginButton.IsEnabled = false;
				statusWindow.Owner = Window.GetWindow(this);
				statusWindow.Show();
				return;
			}
			LoginButton.IsEnabled = true;
			statusWindow.Hide();
		}

		private void CompleteLogin()
		{
			BackButton_Click(null, null);
			MainApplication application = (MainApplication)Application.Current;
			application.Session.bpg();
			MainPage page = new MainPage();
			NavigationService.Navigate(page);
		}

		private void PasswordInput_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && LoginButton.IsEnabled)
			{
				LoginButton_Click(null, null);
			}
		}

		private void UsernameBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && LoginButton.IsEnabled && PasswordInput.Password.Any())
			{
				LoginButton_Click(null, null);
			}
		}

		private void LanguageToggle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (userService.GetCurrentUser() != null)
			{
				if (userService.GetCurrentUser().LanguageMode == 0)
				{
					userService.SetLanguageMode(1);
					userService.SaveLanguageMode(1);
					UpdateLanguageTabs(false);
				}
				else
				{
					userService.SetLanguageMode(0);
					userService.SaveLanguageMode(0);
					UpdateLanguageTabs(true);
				}
			}
			ApplyLocalizedText();
		}

		private void UpdateLanguageTabs(bool firstSelected)
		{
			if (firstSelected)
			{
				FirstTabBorder.Background = (Brush)Application.Current.Resources[StringTable.bti(-2033462122)];
				FirstTabBorder.BorderBrush = (Brush)Application.Current.Resources[StringTable.bti(-2033462122)];
				FirstTabText.Foreground = new SolidColorBrush(Colors.White);
				SecondTabBorder.Background = new SolidColorBrush(Colors.Transparent);
				SecondTabBorder.BorderBrush = new SolidColorBrush(Colors.Transparent);
				SecondTabText.Foreground = (Brush)Application.Current.Resources[StringTable.bti(-2033462122)];
			}
			else
			{
				FirstTabBorder.Background = new SolidColorBrush(Colors.Transparent);
				FirstTabBorder.BorderBrush = new SolidColorBrush(Colors.Transparent);
				FirstTabText.Foreground = (Brush)Application.Current.Resources[StringTable.bti(-2033462122)];
				SecondTabBorder.Background = (Brush)Application.Current.Resources[StringTable.bti(-2033462122)];
				SecondTabBorder.BorderBrush = (Brush)Application.Current.Resources[StringTable.bti(-2033462122)];
				SecondTabText.Foreground = new SolidColorBrush(Colors.White);
			}
		}

		private void DetailsButton_Click(object sender, RoutedEventArgs e)
		{
			BrowserPage page = new BrowserPage(StringExtensions.Localize("เธเธญเธเธต"));
			page.NavigateAsync(AppPaths.ApiEndpoint + "web-loader.html", string.Empty);
			NavigationService.Navigate(page);
		}

		private async void ReloadButton_Click(object sender, RoutedEventArgs e)
		{
			LoadStoredToken();
		}

		/// <summary>
		/// Signs in again with the token this machine keeps, when it keeps one.
		/// </summary>
		private void LoadStoredToken()
		{
			InfoPage.DefaultTitle = userService.GetCurrentUser()?.EncToken;
			if (!string.IsNullOrEmpty(InfoPage.DefaultTitle))
			{
				RestoreSessionAsync();
			}
		}

		private void ServerInfoButton_Click(object sender, RoutedEventArgs e)
		{
			new MessageDialog(ServerInfoButton.Content as string, AppPaths.ServerRoot + "\n" + AppPaths.VersionString)
			{
				Owner = Window.GetWindow(this)
			}.ShowDialog();
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			if (InfoPage.DefaultTitle != null && !InfoPage.DefaultTitle.Equals(string.Empty))
			{
				RestoreSessionAsync();
			}
			((MainWindow2)Application.Current.MainWindow).SetTheme(ThemeColor.BLACK);
		}

		private void Page_Unloaded(object sender, RoutedEventArgs e)
		{
			((MainWindow2)Application.Current.MainWindow)?.SetTheme(ThemeColor.WHITE);
		}

		private async void RestoreSessionAsync()
		{
			Result result = await userService.LoadUserAsync(InfoPage.DefaultTitle);
			if (result.IsSuccess)
			{
				await bookStore.RefreshAsync(false);
				CompleteLogin();
			}
		}

		private async void ClearCacheButton_Click(object sender, RoutedEventArgs e)
		{
			resetClickCount++;
			if (resetClickCount <= 2)
			{
				return;
			}
			resetClickCount = 0;
			try
			{
				schemaMigrator.Migrate();
				try
				{
					Directory.Delete(AppPaths.GetFallbackPath(), recursive: true);
					Directory.CreateDirectory(AppPaths.GetFallbackPath());
				}
				catch
				{
				}
				await DeviceIdentifier.GetInstance().RegisterDeviceAsync();
				DeviceIdentifier.ResetCachedId();
				new MessageDialog("wipe data sucess", "Restart shop app for apply all setting.")
				{
					Owner = Window.GetWindow(this)
				}.ShowDialog();
			}
			catch
			{
			}
		}

		public async void CheckForUpdatesAsync(bool forceRefresh)
		{
			Result<GetLatestAutoUpdateAppVerResponse> result = await ServiceLocator2.GetFileService().GetLatestAutoUpdateAppVerAsync(forceRefresh);
			if (result.IsSuccess)
			{
				GetLatestAutoUpdateAppVerResponse value = result.Value;
				if (value != null && AppHelpers.IsNewerThanCurrent(value.UWPAutoUpdateAppVer))
				{
					UpdatePromptService prompt = new UpdatePromptService();
					prompt.ShowUpdatePrompt(value.UWPNeedUpdateApp, value.UWPAutoUpdateAppUrl);
				}
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!_contentLoaded)
			{
				_contentLoaded = true;
				Uri resourceLocator = new Uri("/AlvaTix;component/App/Ui/LoginPage.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				((LoginPage)target).Loaded += Page_Loaded;
				((LoginPage)target).Unloaded += Page_Unloaded;
				break;
			case 2:
				DetailsButton = (Button)target;
				DetailsButton.Click += DetailsButton_Click;
				break;
			case 3:
				AccentRectangle = (Rectangle)target;
				break;
			case 4:
				TitleText = (TextBlock)target;
				break;
			case 5:
				((Grid)target).MouseLeftButtonDown += LanguageToggle_MouseLeftButtonDown;
				break;
			case 6:
				FirstTabBorder = (Border)target;
				break;
			case 7:
				FirstTabText = (TextBlock)target;
				break;
			case 8:
				SecondTabBorder = (Border)target;
				break;
			case 9:
				SecondTabText = (TextBlock)target;
				break;
			case 10:
				WelcomePanel = (StackPanel)target;
				break;
			case 11:
				ShowLoginButton = (Button)target;
				ShowLoginButton.Click += ShowLoginButton_Click;
				break;
			case 12:
				ManualButton = (Button)target;
				ManualButton.Click += ManualButton_Click;
				break;
			case 13:
				WelcomeHeading = (TextBlock)target;
				break;
			case 14:
				PrivacyButton = (Button)target;
				PrivacyButton.Click += PrivacyButton_Click;
				break;
			case 15:
				PrivacyText = (TextBlock)target;
				break;
			case 16:
				TermsButton = (Button)target;
				TermsButton.Click += TermsButton_Click;
				break;
			case 17:
				TermsText = (TextBlock)target;
				break;
			case 18:
				AboutButton = (Button)target;
				AboutButton.Click += AboutButton_Click;
				break;
			case 19:
				AboutText = (TextBlock)target;
				break;
			case 20:
				SubtitleText = (TextBlock)target;
				break;
			case 21:
				HelpButton = (Button)target;
				HelpButton.Click += HelpButton_Click;
				break;
			case 22:
				LoginPanel = (StackPanel)target;
				break;
			case 23:
				BackButton = (Button)target;
				BackButton.Click += BackButton_Click;
				break;
			case 24:
				UserLabel = (TextBlock)target;
				break;
			case 25:
				UsernameBox = (TextBox)target;
				UsernameBox.KeyDown += UsernameBox_KeyDown;
				break;
			case 26:
				PasswordLabel = (TextBlock)target;
				break;
			case 27:
				PasswordInput = (PasswordBox)target;
				PasswordInput.KeyDown += PasswordInput_KeyDown;
				break;
			case 28:
				LoginButton = (Button)target;
				LoginButton.Click += LoginButton_Click;
				break;
			case 29:
				ReloadButton = (Button)target;
				ReloadButton.Click += ReloadButton_Click;
				break;
			case 30:
				ServerInfoButton = (Button)target;
				ServerInfoButton.Click += ServerInfoButton_Click;
				break;
			case 31:
				RootGrid = (Grid)target;
				break;
			case 32:
				ClearCacheButton = (Button)target;
				ClearCacheButton.Click += ClearCacheButton_Click;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}
	}
}
