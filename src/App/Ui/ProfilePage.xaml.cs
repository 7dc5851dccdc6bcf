/*
 * The page lists account, preference and option rows from a SettingsModel and handles clicks on
 * them. Depending on the row, it navigates to another page, opens a selection dialog, saves the
 * choice through the IUserProfileService held in oHkey, and rewrites the row text so the list
 * shows the new value. The field state records which kind of change happened last, and
 * ButtonBack_Click passes it to the OnNavigate callback before going back. Moving the data folder
 * runs on a BackgroundWorker; a loading panel replaces the content grid until the completion
 * handler swaps them back. A picked image is cropped to a square, encoded as a base64 data URL and
 * uploaded, after which the profile rows are reloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using FluentResults;
using valtara.Business.User.Model;
using Microsoft.Win32;
using WPFCustomMessageBox;
using Application = System.Windows.Application;
using Image = System.Drawing.Image;
using MessageBox = System.Windows.MessageBox;
using Size = System.Drawing.Size;
using StackPanel = System.Windows.Controls.StackPanel;

namespace App.Ui;

public sealed partial class ProfilePage : Page
{
	/// <summary>
	/// Service returned by ServiceLocator2.GetLogger(); every read and save of user settings,
	/// sign-out, token lookup and avatar upload on this page goes through it.
	/// </summary>
	private IUserProfileService oHkey;

	/// <summary>
	/// Model behind settingsList; it is created in ClickBindingEvent, so every handler relies on
	/// the constructor having run that first.
	/// </summary>
	private SettingsModel cellStackPanel;

	/// <summary>
	/// Key handed to OnNavigate on back navigation. It starts as SettingName1 and handlers
	/// overwrite it after a change (SettingName3 for preference rows, SettingName5 for storage and
	/// cache, SettingName6 after an avatar upload), so only the last change is reported.
	/// </summary>
	private string state = ConfigKeys.SettingName1;

	/// <summary>
	/// Invoked with state just before going back, with no null check, so the owner must assign it
	/// before the back button or a back row is used.
	/// </summary>
	public StringCallback OnNavigate;

	private UserModel userMode;

	/// <summary>
	/// Only its Title is read, in _loadLoading, to build the verbose message.
	/// </summary>
	private InfoPage infoPage;

	/// <summary>
	/// Worker that moves the data folder off the UI thread; its handlers are attached in the
	/// constructor.
	/// </summary>
	private BackgroundWorker backgroundWorker;

	public ProfilePage()
	{
		oHkey = ServiceLocator2.GetLogger();
		infoPage = new InfoPage();
		backgroundWorker = new BackgroundWorker();
		// InitializeComponent must run before InitLangUI and ClickBindingEvent, because those
		// write to statusText and settingsList, which come from the XAML.
		InitializeComponent();
		InitLangUI();
		ClickBindingEvent();
		userMode = oHkey.GetCurrentUser();
		backgroundWorker.DoWork += BackgroundWorker_DoWork;
		backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
		backgroundWorker.WorkerSupportsCancellation = true;
	}

	private void InitLangUI()
	{
		// One of two table prefixes is chosen by AppPaths.IsFeatureEnabled; either way
		// AppPaths.VersionString is appended.
		if (AppPaths.IsFeatureEnabled)
		{
			statusText.Text = StringTable.Get(-2033506924) + AppPaths.VersionString;
			return;
		}
		statusText.Text = StringTable.Get(-2033506833) + AppPaths.VersionString;
	}

	private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
		// Runs on the UI thread after DoWork ends, whether or not it threw, so the grid is always
		// restored before any error message is shown.
		contentGrid.Visibility = Visibility.Visible;
		loadingPanel.Visibility = Visibility.Collapsed;
		if (e.Error != null)
		{
			CustomMessageBox.Show(e.Error.Message);
		}
	}

	private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
	{
		// Runs on the worker thread; the argument is the folder path given to RunWorkerAsync. An
		// exception thrown here arrives as e.Error in the completion handler.
		string backupSavePath = (string)e.Argument;
		AppHelpers.ChangeInstallPath(backupSavePath, oHkey.GetDownloadedBooks());
		// After the move, every option row whose Name equals the localized backup label gets the
		// chosen path as its displayed value.
		foreach (OptionItem item in cellStackPanel.GetOptionItems())
		{
			if (item.Name == StringExtensions.Localize(StringTable.Get(-2033472910)))
			{
				item.Option = backupSavePath;
			}
		}
	}

	private void ClickBindingEvent()
	{
		cellStackPanel = new SettingsModel();
		// The same composite collection serves as both ItemsSource and DataContext;
		// RefreshUserInfo then fills the profile data into the rows it holds.
		CompositeCollection cmModel = cellStackPanel.CreateSettingsCollection();
		settingsList.ItemsSource = cmModel;
		settingsList.DataContext = cmModel;
		cellStackPanel.RefreshUserInfo();
	}

	private void ButtonBack_Click(object sender, RoutedEventArgs e)
	{
		// OnNavigate is called before GoBack so the receiver gets the key while this page is still
		// current; with no back entry, only a message box is shown.
		if (NavigationService.CanGoBack)
		{
			OnNavigate(state);
			NavigationService.GoBack();
			return;
		}
		MessageBox.Show(StringTable.Get(-2033514683));
	}

	private async void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		// sender must be a StackPanel, since its DataContext is read without a check. The row type
		// picks the branch set, and each branch is found by comparing the row Name with a
		// localized table string. A name that matches no branch does nothing.
		object oDataContext = (sender as StackPanel).DataContext;
		if (oDataContext is ConnectionItem)
		{
			ConnectionItem data = oDataContext as ConnectionItem;
			if (data.Name == StringExtensions.Localize(StringTable.Get(-2033472836)))
			{
				// The state is set before reusing ButtonBack_Click, so OnNavigate receives
				// SettingName2.
				state = ConfigKeys.SettingName2;
				ButtonBack_Click(sender, e);
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033469611)))
			{
				PasswordPage oPushNoticeSetting = new PasswordPage();
				NavigationService.Navigate(oPushNoticeSetting);
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033468566)))
			{
				SetPasswordPage oBookCategorySetting = new SetPasswordPage();
				NavigationService.Navigate(oBookCategorySetting);
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033470824)))
			{
				SignOut();
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033470583)))
			{
				// Each browser row builds a BrowserPage titled with the row name, starts
				// NavigateAsync without awaiting it, and then navigates to the page.
				BrowserPage oSetting = new BrowserPage(data.Name);
				oSetting.NavigateAsync(AppPaths.UploadEndpoint, string.Empty);
				NavigationService.Navigate(oSetting);
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033470525)))
			{
				BrowserPage oSetting = new BrowserPage(data.Name);
				oSetting.NavigateAsync(AppPaths.StatusEndpoint, string.Empty);
				NavigationService.Navigate(oSetting);
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033470548)))
			{
				BrowserPage oSetting = new BrowserPage(data.Name);
				oSetting.NavigateAsync(AppPaths.LoginEndpoint, string.Empty);
				NavigationService.Navigate(oSetting);
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033470474)))
			{
				BrowserPage oSetting = new BrowserPage(data.Name);
				oSetting.NavigateAsync(AppPaths.SyncEndpoint, string.Empty);
				NavigationService.Navigate(oSetting);
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033470561)))
			{
				BrowserPage oSetting = new BrowserPage(data.Name);
				string query = string.Format(StringTable.Get(-2033505441), StringTable.Get(-2033505468));
				oSetting.NavigateAsync(AppPaths.ReleaseChannel, query);
				NavigationService.Navigate(oSetting);
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033473607)))
			{
				// Modal dialog owned by the window that hosts this page; its result is not read.
				UpdatePromptWindow oDialogChecker = new UpdatePromptWindow
				{
					Owner = Window.GetWindow(this)
				};
				oDialogChecker.ShowDialog();
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033471690)))
			{
				state = ConfigKeys.SettingName4;
				ButtonBack_Click(sender, e);
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033470329)))
			{
				BrowserPage oSetting = new BrowserPage(data.Name);
				// The query is a table template filled with the current user's Email and UserName,
				// and it is sent to ApiEndpoint plus a table suffix.
				string query = string.Format(StringTable.Get(-2033505363), oHkey.GetCurrentUser().Email, oHkey.GetCurrentUser().UserName);
				oSetting.NavigateAsync(AppPaths.ApiEndpoint + StringTable.Get(-2033516059), query);
				NavigationService.Navigate(oSetting);
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033470422)))
			{
				// The four account-link rows (Facebook, Line, Apple, Google flags) share this
				// shape. An already linked account only gets a message; otherwise an InfoPage
				// opens with a shared subtitle, a per-provider title and the current user as
				// Notes.
				if (oHkey.GetCurrentUser().IsMatchFacebook)
				{
					CustomMessageBox.Show(StringTable.Get(-2033505389));
				}
				else
				{
					InfoPage oMatchPsdSetting = new InfoPage();
					oMatchPsdSetting.Subtitle = StringTable.Get(-2033515668);
					oMatchPsdSetting.Title = StringTable.Get(-2033516136);
					oMatchPsdSetting.Notes = oHkey.GetCurrentUser();
					NavigationService.Navigate(oMatchPsdSetting);
				}
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033470368)))
			{
				if (oHkey.GetCurrentUser().IsMatchLine)
				{
					CustomMessageBox.Show(StringTable.Get(-2033505307));
				}
				else
				{
					InfoPage oMatchPsdSetting = new InfoPage();
					oMatchPsdSetting.Subtitle = StringTable.Get(-2033515668);
					oMatchPsdSetting.Title = StringTable.Get(-2033516151);
					oMatchPsdSetting.Notes = oHkey.GetCurrentUser();
					NavigationService.Navigate(oMatchPsdSetting);
				}
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033468469)))
			{
				if (oHkey.GetCurrentUser().IsMatchApple)
				{
					CustomMessageBox.Show(StringTable.Get(-2033505341));
				}
				else
				{
					InfoPage oMatchPsdSetting = new InfoPage();
					oMatchPsdSetting.Subtitle = StringTable.Get(-2033515668);
					oMatchPsdSetting.Title = StringTable.Get(-2033516158);
					oMatchPsdSetting.Notes = oHkey.GetCurrentUser();
					NavigationService.Navigate(oMatchPsdSetting);
				}
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033470458)))
			{
				if (oHkey.GetCurrentUser().IsMatchGoogle)
				{
					CustomMessageBox.Show(StringTable.Get(-2033507304));
				}
				else
				{
					InfoPage oMatchPsdSetting = new InfoPage();
					oMatchPsdSetting.Subtitle = StringTable.Get(-2033515668);
					oMatchPsdSetting.Title = StringTable.Get(-2033516042);
					oMatchPsdSetting.Notes = oHkey.GetCurrentUser();
					NavigationService.Navigate(oMatchPsdSetting);
				}
			}
			else if (data.Name == StringExtensions.Localize(StringTable.Get(-2033471103)))
			{
				BrowserPage oSetting = new BrowserPage(data.Name);
				// The address is formed by plain concatenation of DataFolderName, a table string
				// and the current access token.
				oSetting.NavigateAsync(AppPaths.DataFolderName + StringTable.Get(-2033507216) + oHkey.GetAccessToken(), string.Empty);
				NavigationService.Navigate(oSetting);
			}
		}
		else
		{
			// Rows that are neither ConnectionItem nor OptionItem are ignored.
			if (!(oDataContext is OptionItem))
			{
				return;
			}
			OptionItem data2 = oDataContext as OptionItem;
			if (data2.Name == StringExtensions.Localize(StringTable.Get(-2033472970)))
			{
				// In every selection branch, a dialog closed without a true result returns early,
				// so nothing is saved and state is unchanged.
				SelectionDialog oDlgLanguage = new SelectionDialog(data2.Name);
				oDlgLanguage.Owner = Window.GetWindow(this);
				string[] oData = new string[6] { StringConstants.Setting1, StringConstants.Setting2, StringConstants.Setting3, StringConstants.Setting4, StringConstants.Setting5, StringConstants.Setting6 };
				oDlgLanguage.LoadItems(oData);
				if (oDlgLanguage.ShowDialog() != true)
				{
					return;
				}
				// The chosen name is saved exactly as listed, one of the six StringConstants
				// values.
				oHkey.SaveSortBookBy(oDlgLanguage.GetSelectedName());
				// Preference rows are addressed by position: 0 is book sort, 1 is data source, 2 is
				// photo style. Reordering SettingsModel's preference items breaks these writes.
				cellStackPanel.GetPreferenceItems()[0].Option = string.Format(StringTable.Get(-2033469112), oDlgLanguage.GetSelectedName());
				state = ConfigKeys.SettingName3;
			}
			else if (data2.Name == StringExtensions.Localize(StringTable.Get(-2033472993)))
			{
				SelectionDialog oDlgEbook = new SelectionDialog(data2.Name);
				oDlgEbook.Owner = Window.GetWindow(this);
				string[] oData = new string[3]
				{
					OptionHelper.GetDisplayName(StringTable.Get(-2033460048)),
					OptionHelper.GetDisplayName(StringTable.Get(-2033460060)),
					OptionHelper.GetDisplayName(StringTable.Get(-2033460076))
				};
				oDlgEbook.LoadItems(oData);
				if (oDlgEbook.ShowDialog() != true)
				{
					return;
				}
				// Display names are mapped back to keys by OptionHelper.GetKey before saving,
				// while the row shows the display name.
				string currentDataSource = OptionHelper.GetKey(oDlgEbook.GetSelectedName());
				oHkey.SetDataSource(currentDataSource);
				cellStackPanel.GetPreferenceItems()[1].Option = string.Format(StringTable.Get(-2033469112), oDlgEbook.GetSelectedName());
				state = ConfigKeys.SettingName3;
			}
			else if (data2.Name == StringExtensions.Localize(StringTable.Get(-2033471859)))
			{
				SelectionDialog oDlgChoosePhotoStyle = new SelectionDialog(data2.Name);
				oDlgChoosePhotoStyle.Owner = Window.GetWindow(this);
				string[] oData = new string[3]
				{
					LanguageOptions.GetName(0),
					LanguageOptions.GetName(1),
					LanguageOptions.GetName(2)
				};
				oDlgChoosePhotoStyle.LoadItems(oData);
				if (oDlgChoosePhotoStyle.ShowDialog() != true)
				{
					return;
				}
				// The name is mapped to its index (0 to 2, as loaded). Unlike the other preference
				// branches, this one leaves state unchanged.
				int resultInt = LanguageOptions.GetIndex(oDlgChoosePhotoStyle.GetSelectedName());
				oHkey.SetPreferredReadingFormat(resultInt);
				cellStackPanel.GetPreferenceItems()[2].Option = string.Format(StringTable.Get(-2033469112), oDlgChoosePhotoStyle.GetSelectedName());
			}
			else if (data2.Name == StringExtensions.Localize(StringTable.Get(-2033472910)))
			{
				SelectionDialog oDlgBackup = new SelectionDialog(data2.Name);
				oDlgBackup.Owner = Window.GetWindow(this);
				string[] oData = new string[2] { StringTable.Get(-2033507226), StringTable.Get(-2033507137) };
				oDlgBackup.LoadItems(oData);
				if (oDlgBackup.ShowDialog() != true)
				{
					return;
				}
				// The first choice asks for a folder; a cancelled dialog or a blank path leaves
				// the worker idle. The other choice moves to AppPaths.GetFallbackPath() with no
				// prompt.
				if (oDlgBackup.GetSelectedName() == StringTable.Get(-2033507226))
				{
					using (System.Windows.Forms.FolderBrowserDialog oFolderDialog = new System.Windows.Forms.FolderBrowserDialog())
					{
						if (oFolderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(oFolderDialog.SelectedPath))
						{
							loadingPanel.Visibility = Visibility.Visible;
							contentGrid.Visibility = Visibility.Collapsed;
							// BackgroundWorker.RunWorkerAsync throws InvalidOperationException if
							// the worker is still busy with an earlier move.
							backgroundWorker.RunWorkerAsync(oFolderDialog.SelectedPath);
						}
					}
				}
				else
				{
					loadingPanel.Visibility = Visibility.Visible;
					contentGrid.Visibility = Visibility.Collapsed;
					backgroundWorker.RunWorkerAsync(AppPaths.GetFallbackPath());
				}
				// The row is set at once to the current data folder; DoWork later overwrites
				// matching rows with the chosen path.
				data2.Option = AppPaths.GetDataFolder();
			}
			else if (data2.Name == StringTable.Get(-2033473634))
			{
				SelectionDialog oDlgStorage = new SelectionDialog(data2.Name);
				oDlgStorage.Owner = Window.GetWindow(this);
				_ = oHkey.GetCurrentUser().LanguageMode;
				string[] oData = new string[2] { StringTable.Get(-2033507176), StringTable.Get(-2033469553) };
				oDlgStorage.LoadItems(oData);
				if (oDlgStorage.ShowDialog() != true)
				{
					return;
				}
				int storageMode = 0;
				string mypageBackupWord = string.Empty;
				// Either the listed first choice or the -2033472651 string maps to mode 0; any
				// other selection maps to mode 1. The mode is both set and saved.
				if (oDlgStorage.GetSelectedName() == StringTable.Get(-2033472651) || oDlgStorage.GetSelectedName() == StringTable.Get(-2033507176))
				{
					storageMode = 0;
					mypageBackupWord = StringTable.Get(-2033472651);
				}
				else
				{
					storageMode = 1;
					mypageBackupWord = StringTable.Get(-2033469553);
				}
				oHkey.SetLanguageMode(storageMode);
				oHkey.SaveLanguageMode(storageMode);
				// Option row 0 is updated by position, and Items.Refresh re-renders the list so
				// the new text shows.
				cellStackPanel.GetOptionItems()[0].Option = string.Format(StringTable.Get(-2033469112), mypageBackupWord);
				settingsList.Items.Refresh();
				state = ConfigKeys.SettingName5;
			}
			else if (data2.Name == StringExtensions.Localize(StringTable.Get(-2033474555)))
			{
				SelectionDialog oDlgTraditionalChinese = new SelectionDialog(data2.Name);
				oDlgTraditionalChinese.Owner = Window.GetWindow(this);
				_ = oHkey.GetCurrentUser().LanguageMode;
				MainApplication oApp = (MainApplication)Application.Current;
				string[] oData;
				// Three choices are offered when the session has traditional Chinese, otherwise
				// two.
				if (oApp.Session.HasTraditionalChinese)
				{
					oData = new string[3]
					{
						StringExtensions.Localize(StringTable.Get(-2033474350)),
						StringExtensions.Localize(StringTable.Get(-2033470985)),
						StringExtensions.Localize(StringTable.Get(-2033470079))
					};
					oDlgTraditionalChinese.LoadItems(oData);
				}
				else
				{
					oData = new string[2]
					{
						StringExtensions.Localize(StringTable.Get(-2033470985)),
						StringExtensions.Localize(StringTable.Get(-2033470079))
					};
					oDlgTraditionalChinese.LoadItems(oData);
				}
				if (oDlgTraditionalChinese.ShowDialog() != true)
				{
					return;
				}
				string trad = string.Empty;
				// The localized selection is mapped back to its table string; anything that is
				// neither the first nor the third entry falls to the second.
				if (oDlgTraditionalChinese.GetSelectedName() == StringExtensions.Localize(StringTable.Get(-2033474350)))
				{
					trad = StringTable.Get(-2033474350);
				}
				else if (oDlgTraditionalChinese.GetSelectedName() == StringExtensions.Localize(StringTable.Get(-2033470079)))
				{
					trad = StringTable.Get(-2033470079);
				}
				else
				{
					trad = StringTable.Get(-2033470985);
				}
				oHkey.SetSystemTheme(trad);
				// The row is looked up by localized name, and the update is skipped if none
				// matches. It stores the table string, not the localized text, before the session
				// applies the language.
				OptionItem oSetting = (from x in cellStackPanel.GetOptionItems()
					where x.Name == StringExtensions.Localize(StringTable.Get(-2033474555))
					select x).FirstOrDefault();
				if (oSetting != null)
				{
					oSetting.Option = trad;
				}
				settingsList.Items.Refresh();
				oApp.Session.ApplyLanguage();
			}
			else
			{
				if (!(data2.Name == StringExtensions.Localize(StringTable.Get(-2033471351))))
				{
					return;
				}
				SelectionDialog oDlgOfflineCache = new SelectionDialog(data2.Name);
				oDlgOfflineCache.Owner = Window.GetWindow(this);
				_ = oHkey.GetCurrentUser().LanguageMode;
				// Both sizes are computed before the dialog opens and appended to the labels. That
				// is why the selection is matched with Contains on the localized label rather than
				// equality.
				string dataSize = await TaskHelper.GetTotalSizeAsync(new string[] { AppPaths.GetDataFolder() });
				string cacheSize = await TaskHelper.GetTotalSizeAsync(cellStackPanel.GetCachePaths());
				oDlgOfflineCache.LoadItems(new string[2]
				{
					StringExtensions.Localize(StringTable.Get(-2033469922)) + StringTable.Get(-2033507185) + dataSize,
					StringExtensions.Localize(StringTable.Get(-2033469946)) + StringTable.Get(-2033507185) + cacheSize
				});
				if (!(oDlgOfflineCache.ShowDialog() == true))
				{
					return;
				}
				// Only one group is deleted per choice: the data folder or the cache paths.
				List<string> forDeletePath = new List<string>();
				if (oDlgOfflineCache.GetSelectedName().Contains(StringExtensions.Localize(StringTable.Get(-2033469922))))
				{
					forDeletePath.Add(AppPaths.GetDataFolder());
				}
				else if (oDlgOfflineCache.GetSelectedName().Contains(StringExtensions.Localize(StringTable.Get(-2033469946))))
				{
					forDeletePath.AddRange(cellStackPanel.GetCachePaths());
				}
				foreach (string deletePath in forDeletePath.ToArray())
				{
					// ClearDirectory's result is only logged; the cache info is refreshed either
					// way.
					if (TaskHelper.ClearDirectory(deletePath))
					{
						Console.WriteLine(StringTable.Get(-2033507199));
					}
					else
					{
						Console.WriteLine(StringTable.Get(-2033507128));
					}
				}
				cellStackPanel.RefreshCacheInfo();
				state = ConfigKeys.SettingName5;
			}
		}
	}

	private async void SignOut()
	{
		// On success the login page is shown and RemoveBackEntry is called; on failure a message
		// is shown and this page stays.
		Result result = await oHkey.SignOutAsync(null);
		if (result.IsSuccess)
		{
			LoginPage oLoginPage = new LoginPage();
			NavigationService.Navigate(oLoginPage);
			NavigationService.RemoveBackEntry();
		}
		else
		{
			MessageBox.Show(StringTable.Get(-2033507072));
		}
	}

	private void ButtonPickUpPhoto_Click(object sender, RoutedEventArgs e)
	{
		OpenFileDialog oFileDialog = new OpenFileDialog();
		oFileDialog.Title = StringTable.Get(-2033506874);
		oFileDialog.Filter = StringTable.Get(-2033506769);
		// Only a true dialog result starts the upload, which is not awaited.
		if (oFileDialog.ShowDialog() == true)
		{
			Console.WriteLine(StringTable.Get(-2033506723), oFileDialog.FileName);
			UploadAvatarAsync(oFileDialog.FileName);
		}
	}

	public async void UploadAvatarAsync(string filePath)
	{
		string userId = oHkey.GetAccessToken();
		string avatarData = BuildAvatarDataUrl(filePath);
		// The avatar data URL is sent with the current user's token. On success, the profile
		// rows are reloaded so the new image is bound.
		Result result = await oHkey.UploadProfilePictureAsync(userId, avatarData);
		if (result.IsSuccess)
		{
			cellStackPanel.RefreshUserInfo();
			state = ConfigKeys.SettingName6;
		}
		else
		{
			// Only the first error's message is logged, and state is left unchanged.
			Console.WriteLine(StringTable.Get(-2033506901), result.Errors[0].Message);
		}
	}

	public string BuildAvatarDataUrl(string pathImage)
	{
		Bitmap asposeBmpAvatar = new Bitmap(Image.FromFile(pathImage));
		// The target is always a square sized from the width alone. For example, width 2000 gives
		// 1124 by 1124 and width 800 gives 800 by 800; a width of 1121 to 1123 is scaled up
		// slightly to 1124.
		Image imgAvatar = (asposeBmpAvatar.Size.Width > 1120) ? ResizeImage(asposeBmpAvatar, new Size(1124, 1124)) : ResizeImage(asposeBmpAvatar, new Size(asposeBmpAvatar.Size.Width, asposeBmpAvatar.Size.Width));
		string strBase64Str = Convert.ToBase64String((byte[])new ImageConverter().ConvertTo(imgAvatar, typeof(byte[])));
		// The MIME type comes from the file path and fills the table template along with the
		// base64 bytes from ImageConverter.
		string mimeType = HeyRed.Mime.MimeTypesMap.GetMimeType(pathImage);
		return string.Format(StringTable.Get(-2033506743), mimeType, strBase64Str);
	}

	private static Image ResizeImage(Image imgToResize, Size size)
	{
		int imageWidth = imgToResize.Width;
		int imageHeight = imgToResize.Height;
		// The largest centered source rectangle with the target's aspect ratio is cropped out and
		// scaled into a new bitmap. For 2000x1500 into 1124x1124: the ratios are 1.3345 and
		// 1.7794, the minimum is 1.3345, and the crop is 1500x1500 at offset (250, 0). For 800x600
		// into 800x800: the ratios are 0.75 and 1, and a 600x600 crop at (100, 0) is scaled up to
		// 800x800.
		float num = (float)imageHeight / (float)size.Height;
		float num2 = (float)imageWidth / (float)size.Width;
		float num3 = Math.Min(num, num2);
		int num4 = Convert.ToInt32(size.Height * num3);
		int num5 = Convert.ToInt32(size.Width * num3);
		int num6 = (imageWidth - num5) / 2;
		int num7 = (imageHeight - num4) / 2;
		Rectangle rectOutput = new Rectangle(num6, num7, num5, num4);
		Bitmap bitmap = new Bitmap(size.Width, size.Height);
		Rectangle destRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
		using (Graphics graphics = Graphics.FromImage(bitmap))
		{
			graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			graphics.DrawImage(imgToResize, destRect, rectOutput, GraphicsUnit.Pixel);
		}
		return bitmap;
	}

	private async void RefreshUser()
	{
		string userId = oHkey.GetAccessToken();
		// The user is reloaded by access token; callers do not await this, so later code may run
		// before the load finishes.
		await oHkey.LoadUserAsync(userId);
	}

	private void _loadLoading(object sender, RoutedEventArgs e)
	{
		// A pending redirect shows a fixed message and is not cleared here. Otherwise a non-empty
		// pending message is shown once and then cleared.
		RefreshUser();
		if (BrowserPage2.IsRedirectPending)
		{
			CustomMessageBox.Show(StringTable.Get(-2033506638));
		}
		else if (!BrowserPage2.PendingMessage.Equals(string.Empty))
		{
			CustomMessageBox.Show(BrowserPage2.PendingMessage);
			BrowserPage2.PendingMessage = string.Empty;
		}
		// The verbose flag is cleared before its message is shown, so the message appears once per
		// set.
		if (InfoPage.IsVerbose)
		{
			InfoPage.IsVerbose = false;
			CustomMessageBox.Show(StringTable.Get(-2033506675) + infoPage.Title + StringTable.Get(-2033506567));
		}
	}

	private void ImageElement_OnLoadCompleted(object sender, ExceptionRoutedEventArgs e)
	{
		// Takes ExceptionRoutedEventArgs; it replaces the ImagePath of profile row 0 with a fixed
		// table string.
		cellStackPanel.GetProfileItems()[0].ImagePath = StringTable.Get(-2033508503);
	}
}
