using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using WpfToolkit.Controls;

namespace App.Ui
{
	public sealed partial class BookListPage : Page, IComponentConnector, IStyleConnector
	{
		private BookListViewModel viewModel;

		internal Button ResetButton;

		internal Rectangle SearchBorder;

		internal Image SearchIcon;

		internal Image ClearIcon;

		internal TextBlock SearchPlaceholder;

		internal TextBox SearchTextBox;

		internal Button ClearSearchButton;

		internal TextBlock EmptyMessage;

		internal Viewbox ContentViewbox;

		internal Button SortButton;

		internal Rectangle SortIndicator;

		internal Button SeriesButton;

		internal Button RefreshButton;

		internal Grid ContentGrid;

		internal VirtualizingItemsControl SubBookControl;

		internal VirtualizingItemsControl CloudBookControl;

		internal Grid OverlayGrid;

		internal TextBlock StatusText;

		private bool contentLoaded;

		public BookListPage()
		{
			InitializeComponent();
			InitializeViewModel();
			SetButtonTexts();
		}

		private void InitializeViewModel()
		{
			viewModel = new BookListViewModel();
			DataContext = viewModel;
			viewModel.SetLoading(true);
			viewModel.SearchBooks(string.Empty);
		}

		public void ReloadBooks()
		{
			ExitSeriesMode();
			viewModel.CloudList.Clear();
			viewModel.PageNo = 1;
			viewModel.SearchBooks(string.Empty);
		}

		private void OnResetClicked(object sender, RoutedEventArgs e)
		{
			ExitSeriesMode();
		}

		private void ExitSeriesMode()
		{
			if (viewModel != null && viewModel.IsSeriesMode)
			{
				CloudBookControl.Visibility = Visibility.Visible;
				SubBookControl.Visibility = Visibility.Collapsed;
				(FindScrollViewer(SubBookControl) as ScrollViewer).ScrollToVerticalOffset(0.0);
				viewModel.IsSeriesMode = false;
				viewModel.SubBookList.Clear();
			}
		}

		public DependencyObject FindScrollViewer(DependencyObject element)
		{
			if (element is ScrollViewer)
			{
				return element;
			}
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(element, i);
				DependencyObject dependencyObject = FindScrollViewer(child);
				if (dependencyObject != null)
				{
					return dependencyObject;
				}
			}
			return null;
		}

		private void OnBookRightClicked(object sender, MouseButtonEventArgs e)
		{
		}

		/// <summary>
		/// A series opens in place: its books show in the sub list until Reset (ExitSeriesMode).
		/// </summary>
		private void OnBookItemClicked(object sender, MouseButtonEventArgs e)
		{
			BookShelfItem item = (sender as FrameworkElement).DataContext as BookShelfItem;
			if (item != null && item.IsSeries && !viewModel.IsSeriesMode)
			{
				viewModel.SetSubBooks(item.BookList);
				viewModel.IsSeriesMode = true;
				CloudBookControl.Visibility = Visibility.Collapsed;
				SubBookControl.Visibility = Visibility.Visible;
			}
		}

		private async void OnSearch(object sender, RoutedEventArgs e)
		{
			string searchText = SearchTextBox.Text;
			ExitSeriesMode();
			viewModel.CloudList.Clear();
			viewModel.PageNo = 1;
			viewModel.SearchBooks(searchText);
		}

		private async void OnRemoveBookClicked(object sender, RoutedEventArgs e)
		{
			BookShelfItem item = (sender as Button).DataContext as BookShelfItem;
			viewModel.RemoveSeriesItem(item);
		}

		private async void OnRefreshClicked(object sender, RoutedEventArgs e)
		{
			SearchTextBox.Text = string.Empty;
			OnSearchTextChanged(null, null);
			viewModel.ResetCloudList();
		}

		private async void OnEditBookClicked(object sender, RoutedEventArgs e)
		{
			bool expected = true;
			BookShelfItem item = (sender as Button).DataContext as BookShelfItem;
			ConfirmDialog confirmDialog = new ConfirmDialog();
			confirmDialog.Owner = Window.GetWindow(this);
			bool? dialogResult = confirmDialog.ShowDialog();
			if (dialogResult.GetValueOrDefault() == expected & dialogResult.HasValue && confirmDialog.IsConfirmed)
			{
				viewModel.AppendBookItem(item);
			}
		}

		private async void OnSeriesClicked(object sender, RoutedEventArgs e)
		{
			bool expected = true;
			ConfirmDialog confirmDialog = new ConfirmDialog(StringTable.Get(-2033459295), StringTable.Get(-2033500793));
			confirmDialog.Owner = Window.GetWindow(this);
			bool? dialogResult = confirmDialog.ShowDialog();
			if (dialogResult.GetValueOrDefault() == expected & dialogResult.HasValue && confirmDialog.IsConfirmed)
			{
				SearchTextBox.Text = string.Empty;
				OnSearchTextChanged(null, null);
				viewModel.RefreshCloudList();
			}
		}

		private void OnBackClicked(object sender, RoutedEventArgs e)
		{
			if (NavigationService.CanGoBack)
			{
				NavigationService.GoBack();
			}
			else
			{
				System.Windows.MessageBox.Show(StringTable.Get(-2033514683));
			}
		}

		private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			double verticalOffset = e.VerticalOffset;
			double visibleBottom = e.ViewportHeight + e.VerticalOffset;
			double threshold = 70.0;
			if (e.VerticalChange < 0.0 && verticalOffset.Equals(0.0))
			{
				return;
			}
			if (visibleBottom >= e.ExtentHeight - threshold && e.ExtentHeight - threshold > e.ViewportHeight && !viewModel.IsSeriesMode)
			{
				viewModel.LoadNextPage(SearchTextBox.Text);
			}
		}

		private void OnSearchKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				OnSearch(this, new RoutedEventArgs());
			}
		}

		private void OnSearchLostFocus(object sender, RoutedEventArgs e)
		{
			if (System.Linq.EnumerableEx.IsEmpty(SearchTextBox.Text))
			{
				SearchPlaceholder.Visibility = Visibility.Visible;
			}
			else
			{
				SearchPlaceholder.Visibility = Visibility.Hidden;
			}
		}

		private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
		{
			if (System.Linq.EnumerableEx.IsEmpty(SearchTextBox.Text))
			{
				ClearSearchButton.Visibility = Visibility.Hidden;
			}
			else
			{
				ClearSearchButton.Visibility = Visibility.Visible;
			}
		}

		private void OnPageMouseDown(object sender, MouseButtonEventArgs e)
		{
			Keyboard.ClearFocus();
			SearchPlaceholder.Visibility = ((SearchTextBox.Text.Length <= 0) ? Visibility.Visible : Visibility.Hidden);
		}

		private void OnSearchPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			SearchPlaceholder.Visibility = Visibility.Hidden;
		}

		private void OnClearSearchClicked(object sender, RoutedEventArgs e)
		{
			ExitSeriesMode();
			SearchTextBox.Text = string.Empty;
			viewModel.CloudList.Clear();
			viewModel.PageNo = 1;
			viewModel.SearchBooks(SearchTextBox.Text);
		}

		public void SetButtonTexts()
		{
			SeriesButton.Content = StringExtensions.Localize(StringTable.Get(-2033469991));
			RefreshButton.Content = StringExtensions.Localize(StringTable.Get(-2033473427));
			SearchPlaceholder.Text = StringExtensions.Localize(StringTable.Get(-2033473378));
		}

		private void OnSortClicked(object sender, RoutedEventArgs e)
		{
			ContextMenu contextMenu = new ContextMenu();
			Style style = (Style)System.Windows.Application.Current.FindResource(StringTable.Get(-2033460636));
			contextMenu.Style = style;
			contextMenu.Items.Clear();
			string[] array = new string[6] { StringConstants.Setting1, StringConstants.Setting2, StringConstants.Setting3, StringConstants.Setting4, StringConstants.Setting5, StringConstants.Setting6 };
			foreach (string sortName in array)
			{
				MenuItem menuItem = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(sortName), OnSortItemClicked, null, null, true);
				AppHelpers.SetMenuIcon(menuItem, viewModel.SortBookByTitle);
				contextMenu.Items.Add(menuItem);
			}
			contextMenu.PlacementTarget = sender as System.Windows.Controls.Button;
			contextMenu.IsOpen = true;
		}

		private void OnSortItemClicked(object sender, RoutedEventArgs e)
		{
			string header = (sender as MenuItem).Header as string;
			viewModel.ChangeSortOrder(StringExtensions.LocalizeAlternate(header));
			ScrollToTopAndReload();
		}

		private void ScrollToTopAndReload()
		{
			(FindScrollViewer(CloudBookControl) as ScrollViewer).ScrollToVerticalOffset(0.0);
			ReloadBooks();
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (!contentLoaded)
			{
				contentLoaded = true;
				Uri uri = new Uri(StringTable.Get(-2033500503), UriKind.Relative);
				System.Windows.Application.LoadComponent(this, uri);
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal Delegate CreateEventDelegate(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					((BookListPage)target).MouseDown += OnPageMouseDown;
					break;
				case 6:
					ResetButton = (System.Windows.Controls.Button)target;
					ResetButton.Click += OnResetClicked;
					break;
				case 7:
					SearchBorder = (Rectangle)target;
					break;
				case 8:
					SearchIcon = (Image)target;
					break;
				case 9:
					ClearIcon = (Image)target;
					break;
				case 10:
					SearchPlaceholder = (TextBlock)target;
					break;
				case 11:
					SearchTextBox = (TextBox)target;
					SearchTextBox.KeyDown += OnSearchKeyDown;
					SearchTextBox.TextChanged += OnSearchTextChanged;
					SearchTextBox.LostFocus += OnSearchLostFocus;
					SearchTextBox.PreviewMouseDown += OnSearchPreviewMouseDown;
					break;
				case 12:
					ClearSearchButton = (Button)target;
					ClearSearchButton.Click += OnClearSearchClicked;
					break;
				case 13:
					EmptyMessage = (TextBlock)target;
					break;
				case 14:
					ContentViewbox = (Viewbox)target;
					break;
				case 15:
					SortButton = (Button)target;
					SortButton.Click += OnSortClicked;
					break;
				case 16:
					SortIndicator = (Rectangle)target;
					break;
				case 17:
					SeriesButton = (Button)target;
					SeriesButton.Click += OnSeriesClicked;
					break;
				case 18:
					RefreshButton = (Button)target;
					RefreshButton.Click += OnRefreshClicked;
					break;
				case 19:
					ContentGrid = (Grid)target;
					break;
				case 20:
					SubBookControl = (VirtualizingItemsControl)target;
					break;
				case 21:
					CloudBookControl = (VirtualizingItemsControl)target;
					break;
				case 22:
					OverlayGrid = (Grid)target;
					break;
				case 23:
					StatusText = (TextBlock)target;
					break;
				default:
					contentLoaded = true;
					break;
			}
		}

		[DebuggerNonUserCode]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void IStyleConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 2:
					((ScrollViewer)target).ScrollChanged += OnScrollChanged;
					break;
				case 3:
					((Grid)target).MouseLeftButtonDown += OnBookItemClicked;
					((Grid)target).MouseRightButtonDown += OnBookRightClicked;
					break;
				case 4:
					((System.Windows.Controls.Button)target).Click += OnEditBookClicked;
					break;
				case 5:
					((System.Windows.Controls.Button)target).Click += OnRemoveBookClicked;
					break;
			}
		}
	}
}
