/*
 * Main page with a side menu bound to a StoreViewModel and a content frame showing one of three
 * views: the bookshelf, a collection page (a second BookshelfPage opened on the selected
 * collection id) and an options view. Each view is built on its first visit and reused, and is
 * reloaded only when a store reports pending changes. Strings sent back by child pages and notice
 * windows all go to OnCommand. The collections menu is read as Items[1] of the view model, and its
 * edit mode enables renaming, deleting and drag-reordering.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Ui
{
    /// <summary>
    /// HomeMenu.xaml 的交互逻辑
    /// </summary>
    public sealed partial class MainPage : System.Windows.Controls.Page
    {
        private BookshelfPage bookshelfPage;
        private BookshelfPage collectionPage;
        private OptionsView optionsView;
        private StoreViewModel viewModel;
        /// <summary>
        /// Field initializers run before the constructor body, so these services are ready for the
        /// ShowBookshelf and ShowStartupNotice calls made from it.
        /// </summary>
        private IUserProfileService profileService = ServiceLocator2.GetLogger();
        private IBookStore bookStore = ServiceLocator2.GetDataService();
        private ICollectionStore collectionStore = ServiceLocator2.GetClipboardService();

        public MainPage()
        {
            System.Console.WriteLine(StringTable.Get(-2033501057));
            // InitializeComponent must come first: ResetViewModel sets DataContext and
            // ShowBookshelf writes contentFrame, a XAML-declared element that is null until then.
            InitializeComponent();
            ResetViewModel();
            ConfigureSecurityProtocol();
            ShowStartupNotice();
        }

        private StoreViewModel ViewModel
        {
            get { return viewModel; }
            set
            {
                // Reassigning the same instance is ignored; a new one is also pushed into
                // DataContext so every binding on the page follows it.
                if (viewModel == value)
                {
                    return;
                }
                viewModel = value;
                this.DataContext = viewModel;
            }
        }

        private void ResetViewModel()
        {
            // A reset always ends on the bookshelf view; ShowBookshelf is async void and is not
            // awaited, so its reload may finish after this returns.
            ViewModel = new StoreViewModel();
            ShowBookshelf();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ((MainWindow2)Application.Current.MainWindow).SetTheme(ThemeColor.BLACK);
            Application.Current.MainWindow.Activated += new EventHandler(OnMainWindowActivated);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ((MainWindow2)Application.Current.MainWindow).SetTheme(ThemeColor.WHITE);
            // Removing a newly built delegate works because delegate equality compares target and
            // method, so the handler added in OnLoaded is the one removed.
            Application.Current.MainWindow.Activated -= new EventHandler(OnMainWindowActivated);
        }

        private async void OnMainWindowActivated(object sender, EventArgs e)
        {
            if (bookshelfPage != null)
            {
                // Each activation waits 1.5 seconds on its own, so several quick activations each
                // run the check; the notice and collections reload only when RefreshIfNeededAsync
                // returns true.
                await Task.Delay(1500);
                if (await bookshelfPage.RefreshIfNeededAsync())
                {
                    ShowStartupNotice();
                    ReloadCollections();
                }
            }
        }

        private void ConfigureSecurityProtocol()
        {
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        private void ShowStartupNotice()
        {
            if (collectionStore.GetStartupNotice() != null)
            {
                // The notice window is shown modelessly and kept on top; its CloseRequested string
                // is routed into OnCommand.
                ModalWindow notice = new ModalWindow(collectionStore.GetStartupNotice()) { Topmost = true };
                notice.CloseRequested += new StringCallback(OnCommand);
                notice.Show();
            }
        }

        private async void ShowBookshelf()
        {
            if (bookshelfPage == null)
            {
                bookshelfPage = new BookshelfPage();
                // The update check's task is not awaited, so the bookshelf is shown without
                // waiting for it.
                bookshelfPage.CheckAppUpdateAsync();
            }
            else if (bookStore.HasBookChanges)
            {
                // The flag is cleared before the reload is awaited, so a change flagged during the
                // reload stays set for the next visit.
                bookStore.HasBookChanges = false;
                await bookshelfPage.LoadBooksAsync(true);
            }
            contentFrame.Content = bookshelfPage;
        }

        private void ShowCollections()
        {
            if (collectionPage == null)
            {
                // The page opens on whatever collection is selected at the first visit; later
                // visits save pending collection changes, reload the menu and re-point the page.
                collectionPage = new BookshelfPage(ViewModel.SelectedCollectionId);
                collectionPage.StateChanged += new MessageCallback(OnCommand);
            }
            else if (collectionStore.HasPendingChanges())
            {
                collectionStore.Save(false);
                ReloadCollections();
                collectionPage.InitializeViewModel(ViewModel.SelectedCollectionId);
            }
            // bookshelfPage exists here because the constructor's ResetViewModel creates it
            // synchronously before any menu click can arrive.
            bookshelfPage.ExitSeries(null, null);
            contentFrame.Content = collectionPage;
        }

        private void ShowOptions()
        {
            if (optionsView == null)
            {
                optionsView = new OptionsView();
            }
            else if (bookStore.HasSettingChanges)
            {
                bookStore.HasSettingChanges = false;
                optionsView.Reload();
            }
            bookshelfPage.ExitSeries(null, null);
            contentFrame.Content = optionsView;
        }

        private void OnMenuItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            FilterMenuItem item = ((Canvas)sender).DataContext as FilterMenuItem;
            // Views switch only when SelectCategory returns true; the title is then matched
            // against three localized menu names in order, and a title matching none leaves the
            // frame unchanged.
            if (viewModel.SelectCategory(item))
            {
                menuItems.Items.Refresh();
                if (item.Title.Equals(StringExtensions.Localize(StringTable.Get(-2033470510))))
                {
                    ShowBookshelf();
                    return;
                }
                if (item.Title.Equals(StringExtensions.Localize(StringTable.Get(-2033468419))))
                {
                    ShowCollections();
                    return;
                }
                if (item.Title.Equals(StringExtensions.Localize(StringTable.Get(-2033470529))))
                {
                    ShowOptions();
                }
            }
        }

        private void OnHelpClick(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(AppPaths.ServerRoot) { UseShellExecute = true });
        }

        private void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            ProfilePage profilePage = new ProfilePage();
            profilePage.OnNavigate += new StringCallback(OnCommand);
            NavigationService.Navigate(profilePage);
        }

        private async void OnCommand(string command)
        {
            // command must not be null, since Equals is called on it; the first matching key wins
            // and an unknown string does nothing.
            if (command.Equals(ConfigKeys.SettingName2))
            {
                await bookshelfPage.LoadBooksAsync(true);
                ShowStartupNotice();
                ReloadCollections();
            }
            else if (command.Equals(ConfigKeys.SettingName3))
            {
                ResetViewModel();
                await bookStore.Add(0);
                bookshelfPage.InitializeViewModel(StringTable.Get(-2033478618));
            }
            else if (command.Equals(ConfigKeys.SettingName5))
            {
                // Same steps as the previous branch, plus an options profile refresh when that
                // view has been built.
                ResetViewModel();
                await bookStore.Add(0);
                bookshelfPage.InitializeViewModel(StringTable.Get(-2033478618));
                if (optionsView != null)
                {
                    optionsView.RefreshProfile();
                }
            }
            else if (command.Equals(ConfigKeys.SettingName4))
            {
                bookshelfPage.RefreshCollection();
            }
            else if (command.Equals(ConfigKeys.SettingName6))
            {
                viewModel.LoadUserProfile();
            }
            else if (command.Equals(ConfigKeys2.SecondaryKey))
            {
                viewModel.LoadCollectionsAsync();
            }
        }

        private void ReloadCollections()
        {
            // The selected id is read before the reload call so SelectCollection can mark the same
            // collection again afterwards.
            string collectionId = ViewModel.SelectedCollectionId;
            ViewModel.LoadCollectionsAsync();
            SelectCollection(collectionId);
        }

        private void OnCollectionItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Presses are ignored in edit mode, leaving them to drag-reordering and renaming.
            if (!viewModel.IsEditMode)
            {
                CollectionItemViewModel item = ((ListViewItem)sender).DataContext as CollectionItemViewModel;
                SelectCollection(item.Collection.CollectionID);
            }
        }

        private void SelectCollection(string collectionId)
        {
            // Does nothing until the collection page exists. The matching item is selected and the
            // page re-pointed at it, all others are deselected, and with no match the stored
            // selection stays as it was.
            if (collectionPage != null)
            {
                foreach (CollectionItemViewModel item in viewModel.Items[1].FilterCollectionMenu)
                {
                    if (collectionId == item.Collection.CollectionID)
                    {
                        item.Selected = true;
                        ViewModel.SelectedCollectionId = item.Collection.CollectionID;
                        collectionPage.InitializeViewModel(item.Collection.CollectionID);
                    }
                    else
                    {
                        item.Selected = false;
                    }
                }
            }
        }

        private void OnEditClick(object sender, RoutedEventArgs e)
        {
            viewModel.ToggleEditMode();
        }

        private void OnNewCollectionClick(object sender, RoutedEventArgs e)
        {
            InputDialog dialog = new InputDialog(StringExtensions.Localize(StringTable.Get(-2033470095)), StringExtensions.Localize(StringTable.Get(-2033471176)), Window.GetWindow(this));
            bool? result = dialog.ShowDialog();
            // ShowDialog returns false or null on cancel or close; only an explicit true passes
            // the entered text to UpdateCollectionAsync.
            if (result == true)
            {
                ViewModel.UpdateCollectionAsync(dialog.GetInputText());
            }
        }

        private async void OnDeleteCollectionClick(object sender, RoutedEventArgs e)
        {
            CollectionItemViewModel item = ((Button)sender).DataContext as CollectionItemViewModel;
            if (item != null)
            {
                await ViewModel.DeleteCollectionAsync(item.Collection.CollectionID);
                // Marking book changes makes the next ShowBookshelf reload the shelf; the
                // collection page may not exist yet, hence the null-conditional call.
                bookStore.HasBookChanges = true;
                collectionPage?.InitializeViewModel(ViewModel.SelectedCollectionId);
            }
        }

        private void OnCollectionDrop(object sender, DragEventArgs e)
        {
            if (viewModel.IsEditMode)
            {
                CollectionItemViewModel dragged = e.Data.GetData(typeof(CollectionItemViewModel)) as CollectionItemViewModel;
                CollectionItemViewModel target = ((Button)sender).DataContext as CollectionItemViewModel;
                int draggedIndex = viewModel.Items[1].FilterCollectionMenu.IndexOf(dragged);
                int targetIndex = viewModel.Items[1].FilterCollectionMenu.IndexOf(target);
                // Insert-then-remove places the item after a later target and before an earlier
                // one: in [A,B,C,D], dropping B on D inserts at 4 then removes 1, giving
                // [A,C,D,B]; dropping D on B inserts at 1 then removes 4, giving [A,D,B,C].
                if (draggedIndex < targetIndex)
                {
                    viewModel.Items[1].FilterCollectionMenu.Insert(targetIndex + 1, dragged);
                    viewModel.Items[1].FilterCollectionMenu.RemoveAt(draggedIndex);
                }
                else
                {
                    // The inserted copy shifts the original one place right, hence the +1;
                    // dropping an item on itself inserts and removes at neighbouring indexes and
                    // leaves the list unchanged.
                    int removeIndex = draggedIndex + 1;
                    if (viewModel.Items[1].FilterCollectionMenu.Count + 1 > removeIndex)
                    {
                        viewModel.Items[1].FilterCollectionMenu.Insert(targetIndex, dragged);
                        viewModel.Items[1].FilterCollectionMenu.RemoveAt(removeIndex);
                    }
                }
                collectionStore.Save(viewModel.Items[1].FilterCollectionMenu);
                menuItems.Items.Refresh();
            }
        }

        private void OnCollectionButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (viewModel.IsEditMode && sender is Button)
            {
                Button button = sender as Button;
                // DoDragDrop blocks until the drop ends; the payload is the button's DataContext,
                // which OnCollectionDrop reads back by type.
                DragDrop.DoDragDrop(button, button.DataContext, DragDropEffects.Move);
            }
        }

        private void OnCollectionNameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Moving focus away ends editing: the TextBox loses focus and
                // OnCollectionNameLostFocus saves the name.
                menuItems.Focus();
            }
        }

        private void OnCollectionNameLostFocus(object sender, RoutedEventArgs e)
        {
            CollectionItemViewModel item = ((TextBox)sender).DataContext as CollectionItemViewModel;
            string name = ((TextBox)sender).Text;
            // The text is saved on every focus loss, even when it is unchanged or empty.
            collectionStore.Save(item.Collection.CollectionID, name);
        }

        private void OnCollectionMenuMouseEnter(object sender, MouseEventArgs e)
        {
            ViewModel.Items[1].IsMouseOver = true;
        }

        private void OnCollectionMenuMouseLeave(object sender, MouseEventArgs e)
        {
            // While editing, the menu keeps its mouse-over state after the pointer leaves.
            if (ViewModel.IsEditMode)
            {
                ViewModel.Items[1].IsMouseOver = true;
            }
            else
            {
                ViewModel.Items[1].IsMouseOver = false;
            }
        }

        private void OnThumbnailImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // A failed thumbnail load swaps in a fixed fallback value from the string table.
            viewModel.Thumbnail = StringTable.Get(-2033508503);
        }

        private void OnGridMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((MainWindow2)Application.Current.MainWindow).OnGridMouseDown(sender, e);
        }
    }
}
