/*
 * Code-behind for the main shell window, which runs startup, chooses the first page and keeps the
 * maximized border in step with the window state. The constructor sets the title and theme, then
 * starts LoadViewModelAsync without awaiting it; that migrates the schema and hands off to
 * Startup, which restores the user session and goes either to the login page or to LoadBooksAsync.
 * LoadBooksAsync refreshes the book store and picks a page and dialog from the first error code.
 * LaunchUpdaters then runs external installers for missing components. The viewModel instance is
 * shared: theme and window state are written to it, and it becomes the DataContext.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using valtara.Business;
using valtara.DataAccess.WebService.StoreAPI.Response;

namespace App.Ui
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow2 : Window
    {
        /// <summary>
        /// These services come from the two locators when the window is constructed, and every
        /// async step below uses them.
        /// </summary>
        readonly SchemaMigrator schemaMigrator = ServiceLocator.GetNavigationService();
        readonly IUserProfileService userProfileService = ServiceLocator2.GetLogger();
        readonly IBookStore bookStore = ServiceLocator2.GetDataService();
        readonly ITextFormatter textFormatter = ServiceLocator2.GetLanguageManager();

        /// <summary>
        /// Theme and window-state setters write to this instance before it becomes the DataContext.
        /// </summary>
        readonly MainViewModel viewModel = new MainViewModel();
        public MainWindow2()
        {
            InitializeComponent();

            InitializeWindow();
            // Not awaited, so the constructor returns before migration and startup finish.
            LoadViewModelAsync();
        }

        public static int MaximizedMargin = 7;//padding


        /// <summary>
        /// True when the frame shows either reader page type; exit uses this to decide whether to
        /// confirm and release reader resources.
        /// </summary>
        bool IsReaderOpen() {

            if (ContentFrame.Content is ReaderPage2 || ContentFrame.Content is ReaderPage)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        async System.Threading.Tasks.Task LoadViewModelAsync()
        {
            await schemaMigrator.MigrateAsync();
            // Startup is async void, so this call returns at its first await and DataContext is
            // set before startup has finished.
            Startup();

            DataContext = viewModel;
        }
        public void InitializeWindow()
        {

            Title = AppPaths.GetAssemblyDescription();
            SetTheme(ThemeColor.BLACK);

        }


        /// <summary>
        /// Order matters: the profile service must be initialized before the token and first-login
        /// checks read from it. LaunchUpdaters runs on both the login and book paths, without
        /// waiting for LoadBooksAsync.
        /// </summary>
        async void Startup()
        {
            await userProfileService.InitializeAsync();
            await DeviceIdentifier.GetInstance().RegisterDeviceAsync();

            textFormatter.Reset();
            ((MainApplication)System.Windows.Application.Current).StartSession();
            // On first login, the current user's EncToken is encrypted and stored. If the result
            // is empty, nothing is saved and no login dialog appears, but the flag is still
            // cleared at the end of this block.
            if (LoginState.GetInstance().IsFirstLogin())
            {
                string encTokenInCookie = await AppHelpers.EncryptContentAsync(userProfileService.GetCurrentUser().EncToken);
                if (!string.IsNullOrEmpty(encTokenInCookie))
                {
                    await userProfileService.SaveEncTokenAsync(encTokenInCookie);
                    userProfileService.SetMigrateFlags(true, true, false);
                    // Not awaited here; NavigateWithDialogAsync starts its own awaited refresh
                    // right after.
                    userProfileService.RefreshTokenAsync();
                    NavigateWithDialogAsync();
                }
                 
                LoginState.GetInstance().SetFirstLogin(false);
                   
            }

            string accessToken = userProfileService.GetAccessToken();
            // A null or empty token sends the user to the login page after a refresh; otherwise
            // books are loaded.
            if (accessToken == null || accessToken == string.Empty)
            {
                await userProfileService.RefreshTokenAsync();
                ShowLoginPage();
            }
            else
            {
                LoadBooksAsync();
            }
            LaunchUpdaters();
        }

        /// <summary>
        /// Writes each book the store currently holds into local storage; it runs only after a
        /// successful refresh, so the cache reflects fresh data.
        /// </summary>
        private void CacheBooks()
        {

            var wrapper = ServiceLocator2.GetLocalStorage();
            foreach (var book in bookStore.GetBooks())
            {

                wrapper.Cache(book);


            }

        }

        async void LoadBooksAsync()
        {
            // The false argument is passed straight to the store; its meaning is set by
            // RefreshAsync.
            var result = await bookStore.RefreshAsync(false);

            if (result.IsSuccess)
            {
                CacheBooks();
                var mh = new MainPage();

                ContentFrame.NavigationService.Navigate(mh);

            }
            else
            {



                // Only the first error is inspected, and it is cast to Failure.
                var s = (Failure)result.Errors[0];


                var notificationPushWindow = new MessageDialog();
                notificationPushWindow.Owner = Window.GetWindow(this);

                // For these two codes the dialog is shown without modal blocking and without
                // detail text, and the login page replaces the main page.
                if (s.Code == Failure.ErrorCodes.Code97 ||
                    s.Code == Failure.ErrorCodes.Code5)
                {
                    Console.WriteLine("CookieExpired Or InvalidCookie");
                    notificationPushWindow.Show();
                    ShowLoginPage();
                }
                else if (s.Code == Failure.ErrorCodes.CodeMinus99)
                {
                    Console.WriteLine("NotThePrimaryDevice");
                    var mh = new MainPage();
                    ContentFrame.NavigationService.Navigate(mh);
                }
                else if (s.Code == Failure.ErrorCodes.Code888)
                {
                    var mh = new MainPage();
                    ContentFrame.NavigationService.Navigate(mh);
                    CheckForUpdatesAsync(true);
                }

                else
                {
                    var mh = new MainPage();
                    ContentFrame.NavigationService.Navigate(mh);

                    // The owner set above is replaced by the application's main window before the
                    // modal dialog shows "code, message".
                    notificationPushWindow.Owner = Application.Current.MainWindow;
                    notificationPushWindow.SetDetail(string.Format("{0}, {1}", s.Code, s.Message));
                    notificationPushWindow.ShowDialog();

                }
            }



        }

        /// <summary>
        /// The one-second delay lets startup navigation begin first. Each missing component adds
        /// one to hasUpdateItem, and each progress bar's maximum is twice that count. Example with
        /// both missing: maximum 4, the first window goes 1 to 2, the second 3 to 4. With only the
        /// second missing: maximum 2, values 0 to 1.
        /// </summary>
        async void LaunchUpdaters()
        {

            await System.Threading.Tasks.Task.Delay(1000);

            int hasUpdateItem = 0;
            bool hasNewClientUpdateItem = false;
            bool hasNewNotificationUpdateItem = false;
            if (!AppHelpers.IsSoftwareInstalled())
            {
                hasNewClientUpdateItem = true;
                hasUpdateItem++;
            }
            if (!AppHelpers.IsWebView2Installed())
            {
                hasNewNotificationUpdateItem = true;
                hasUpdateItem++;
            }


            if (hasNewClientUpdateItem)
            {
                ProgressWindow w = null;
                try
                {
                    w = new ProgressWindow();
                    w.Owner = Window.GetWindow(this);
                    w.SetDetailText(StringExtensions.Localize("檢查更新") + "...");
                    w.SetProgressValue(1);
                    w.SetMaximumValue(2 * hasUpdateItem);
                    w.Show();
                    string directory;
                    // Process bitness chooses which of the two bundled executables in the
                    // application directory is started.
                    if (AppHelpers.Is64BitProcess())
                    {
                        directory = AppDomain.CurrentDomain.BaseDirectory + "im_util.exe";
                    }
                    else
                    {
                        directory = AppDomain.CurrentDomain.BaseDirectory + "im_iii1i1.exe";
                    }


                    System.Diagnostics.Process p = System.Diagnostics.Process.Start(directory, String.Empty);
                    // WaitForExit blocks the calling thread until the installer process ends.
                    p.WaitForExit();


                    w.SetProgressValue(2);
                    w.Close();

                }
                catch { w?.Close(); }
            }

            if (hasNewNotificationUpdateItem)
            {
                ProgressWindow w = null;
                try
                {
                    w = new ProgressWindow();
                    w.Owner = Window.GetWindow(this);
                    w.SetDetailText(StringExtensions.Localize("檢查更新") + "...");
                    w.SetProgressValue(hasUpdateItem == 2 ? 3 : 0);
                    w.SetMaximumValue(2 * hasUpdateItem);
                    w.Show();
                    string directory;
                    directory = AppDomain.CurrentDomain.BaseDirectory + "lm_iii1i1.exe";
                    System.Diagnostics.Process p = System.Diagnostics.Process.Start(directory, String.Empty);
                    p.WaitForExit();

                    w.SetProgressValue(hasUpdateItem == 2 ? 4 : 1);
                    w.Close();
                    // Brings the main window back to the front once the second installer exits.
                    Window.GetWindow(this).Activate();
                }
                catch { w?.Close(); }
            }



        }

        async void ShowLoginPage()
        {
            var mh = new LoginPage();
            ContentFrame.NavigationService.Navigate(mh);
        }


        /// <summary>
        /// Awaits a token refresh, then shows the login page with a modal localized prompt asking
        /// for credentials.
        /// </summary>
        public async void NavigateWithDialogAsync()
        {
            await userProfileService.RefreshTokenAsync();

            var mh = new LoginPage();
            ContentFrame.NavigationService.Navigate(mh);


            var notificationPushWindow = new MessageDialog();
            notificationPushWindow.Owner = Application.Current.MainWindow;
            notificationPushWindow.SetDetail(StringExtensions.Localize("請輸入帳號、密碼"));
            notificationPushWindow.ShowDialog();
        }

        /// <summary>
        /// The forced flag goes to the file service. A prompt appears only when the call succeeds,
        /// returns content, and the reported version is newer than the running one.
        /// </summary>
        public async void CheckForUpdatesAsync(bool forced)
        {
            var wrapResult = await ServiceLocator2.GetFileService().GetLatestAutoUpdateAppVerAsync(forced);
            if (wrapResult.IsSuccess)
            {

                GetLatestAutoUpdateAppVerResponse content = wrapResult.Value;

                if (content != null)
                {


                    if (AppHelpers.IsNewerThanCurrent(content.UWPAutoUpdateAppVer))
                    {
                        UpdatePromptService instance = new UpdatePromptService();
                        instance.ShowUpdatePrompt(content.UWPNeedUpdateApp, content.UWPAutoUpdateAppUrl);
                    }


                }
            }
        }

        public async void ShowMessageAsync(string message)
        {
            var notificationPushWindow = new MessageDialog();
            notificationPushWindow.Owner = Application.Current.MainWindow;
            notificationPushWindow.SetDetail(message);
            notificationPushWindow.ShowDialog();
        }

        public void OnGridMouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Assigns the current theme back to the view model.
        /// </summary>
        public void ResetTheme()
        {
            viewModel.theme = viewModel.theme;
        }
        public void SetTheme(ThemeColor theme) {
            viewModel.theme = theme;
        }
        public void SetOverlayVisible(bool visible)
        {
            if(visible == true)
            {
                this.BlockingOverlay.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the overlay's layout space, unlike Collapsed.
                this.BlockingOverlay.Visibility = Visibility.Hidden;
            }
        }
        public void ResetBorderMargin() {
            this.WindowBorder.Margin = new Thickness(0.0d, 0.0d, 0.0d, 0.0d);
        }
        /// <summary>
        /// With a reader open, anything but Yes cancels exit. On Yes, the reader releases its host
        /// or resources and the method waits one second before shutdown; with no reader open,
        /// shutdown is immediate.
        /// </summary>
        async void OnExitClick(object sender, RoutedEventArgs e)
        {

            if (IsReaderOpen()) {

                MessageBoxResult result = MessageBox.Show(MessageTexts.GetExitConfirmation(), AppPaths.GetAppName(), MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result != MessageBoxResult.Yes)
                { return; }
                if (result == MessageBoxResult.Yes)
                {
                    if (ContentFrame.Content is ReaderPage2)
                    {
                        (ContentFrame.Content as ReaderPage2).ReleaseHostAsync();
                    }
                    else if (ContentFrame.Content is ReaderPage)
                    {
                        (ContentFrame.Content as ReaderPage).ReleaseResources();
                    }


                    await Task.Delay(1000);
                }

            }




            Application.Current.Shutdown();
        }
        void OnMaximizeClick(object sender, RoutedEventArgs e)
        {
            //最大化
            ToggleMaximize();
        }

        void OnMinimizeClick(object sender, RoutedEventArgs e)
        {
            //縮小化
            this.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// Maximizing insets the border by MaximizedMargin on all four sides; restoring sets it to
        /// zero.
        /// </summary>
        public void ToggleMaximize()
        {

            if (this.WindowState == WindowState.Maximized)
            {
                //  最大化、還原
                this.WindowState = WindowState.Normal;
                this.WindowBorder.Margin = new Thickness(0.0d, 0.0d, 0.0d, 0.0d);
            }
            else
            {
                //最大化
                this.WindowState = WindowState.Maximized;
                this.WindowBorder.Margin = new Thickness(
                    (double)MainWindow2.MaximizedMargin,
                    (double)MainWindow2.MaximizedMargin,
                    (double)MainWindow2.MaximizedMargin,
                    (double)MainWindow2.MaximizedMargin);





            }
        }
        /// <summary>
        /// Whenever the window moves while in Normal state, the margin is reset to zero.
        /// </summary>
        void OnLocationChanged(object sender, EventArgs e)
        {

            if (this.WindowState == WindowState.Normal)
            {
                this.WindowBorder.Margin = new Thickness(0.0d, 0.0d, 0.0d, 0.0d);
            }

        }
        /// <summary>
        /// Covers state changes from any source, not just the maximize button: it mirrors the state
        /// into viewModel.windowState and applies the matching margin. With MaximizedMargin at 7, a
        /// maximized window gets Thickness(7,7,7,7).
        /// </summary>
        void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                viewModel.windowState = WindowState.Maximized;
                this.WindowBorder.Margin = new Thickness(
                    (double)MainWindow2.MaximizedMargin,
                    (double)MainWindow2.MaximizedMargin,
                    (double)MainWindow2.MaximizedMargin,
                    (double)MainWindow2.MaximizedMargin);




            }
            else
            {
                viewModel.windowState = WindowState.Normal;
                this.WindowBorder.Margin = new Thickness(0.0d, 0.0d, 0.0d, 0.0d);
            }

        }
    }
}
