using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = WPFCustomMessageBox.CustomMessageBox;

namespace App.Ui
{
    public sealed class ReviewHost : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        private BookReviewViewModel viewModel;
        internal System.Windows.Controls.Button TopCloseButton;
        internal StyledButton Star1;
        internal StyledButton Star2;
        internal StyledButton Star3;
        internal StyledButton Star4;
        internal StyledButton Star5;
        internal System.Windows.Controls.WebBrowser PreviewBrowser;
        internal System.Windows.Controls.CheckBox OptionCheckBox;
        internal System.Windows.Controls.Button SubmitButton;
        internal System.Windows.Controls.Grid ContentGrid;
        internal System.Windows.Controls.Button BottomCloseButton;
        private bool contentLoaded;
        private string previewPagePath = System.AppDomain.CurrentDomain.BaseDirectory + "/UI" + "/GlobalWebView.html";
        public ReviewHost(string bookId)
        {
            InitializeComponent();
            foreach (StyledButton star in new[] { Star1, Star2, Star3, Star4, Star5 })
            {
                star.Click += OnStarClick;
                star.MouseEnter += OnStarMouseEnter;
                star.MouseLeave += OnStarMouseLeave;
            }
            LocalizeControls();
            viewModel = new BookReviewViewModel(bookId, this);
            this.DataContext = viewModel;
            LoadPreview();
        }

        private void LocalizeControls()
        {
            OptionCheckBox.Content = StringExtensions.Localize("隱藏看過的Post");
        }
        public void LoadPreview()
        {
            PreviewBrowser.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(OnPreviewLoadCompleted);
            PreviewBrowser.Source = new Uri(previewPagePath);
        }

        private async void OnPreviewLoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            ((System.Windows.Controls.WebBrowser)sender).InvokeScript("ReadOngoing", new Object[] { "translate" });
            try
            {
                await Task.Delay(400);
                PreviewBrowser.InvokeScript("textCorrection");
            }
            catch
            {
            }
        }
        private void OnThumbnailImageFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {
            viewModel.Thumbnail = "pack://application:,,,/AlvaTix;component/Resources/noimage.jpg";

        }

        private void OnPrintBodyClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Console.WriteLine(PreviewBrowser.InvokeScript("LastInnerBody"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        private void OnCloseClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
        private void OnSubmitClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                object body = PreviewBrowser.InvokeScript("LastInnerBody");
                viewModel.Comments = (string)body;
                viewModel.SubmitReview();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        private void OnStarMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            string buttonName = ((System.Windows.Controls.Button)sender).Name;
            if (buttonName == "btnGood")
            {
                Star1.Tag = "#e83a91";
                Star2.Tag = string.Empty;
                Star3.Tag = string.Empty;
                Star4.Tag = string.Empty;
                Star5.Tag = string.Empty;
            }
            else
                if (buttonName == "btnVeryGood")
            {
                Star1.Tag = "#e83a91";
                Star2.Tag = "#e83a91";
                Star3.Tag = string.Empty;
                Star4.Tag = string.Empty;
                Star5.Tag = string.Empty;
            }
            else
                if (buttonName == "btnMasterpiece")
            {
                Star1.Tag = "#e83a91";
                Star2.Tag = "#e83a91";
                Star3.Tag = "#e83a91";
                Star4.Tag = string.Empty;
                Star5.Tag = string.Empty;
            }
            else
                if (buttonName == "btnPerfect")
            {
                Star1.Tag = "#e83a91";
                Star2.Tag = "#e83a91";
                Star3.Tag = "#e83a91";
                Star4.Tag = "#e83a91";
                Star5.Tag = string.Empty;
            }
            else if (buttonName == "btnExcellent")
            {
                Star1.Tag = "#e83a91";
                Star2.Tag = "#e83a91";
                Star3.Tag = "#e83a91";
                Star4.Tag = "#e83a91";
                Star5.Tag = "#e83a91";
            }
        }
        private void OnStarMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;
            switch (viewModel.Rating)
            {
                case 0:
                    Star1.Tag = string.Empty;
                    Star2.Tag = string.Empty;
                    Star3.Tag = string.Empty;
                    Star4.Tag = string.Empty;
                    Star5.Tag = string.Empty;
                    break;
                case 1:
                    Star1.Tag = "#e83a91";
                    Star2.Tag = string.Empty;
                    Star3.Tag = string.Empty;
                    Star4.Tag = string.Empty;
                    Star5.Tag = string.Empty;
                    break;
                case 2:
                    Star1.Tag = "#e83a91";
                    Star2.Tag = "#e83a91";
                    Star3.Tag = string.Empty;
                    Star4.Tag = string.Empty;
                    Star5.Tag = string.Empty;
                    break;
                case 3:
                    Star1.Tag = "#e83a91";
                    Star2.Tag = "#e83a91";
                    Star3.Tag = "#e83a91";
                    Star4.Tag = string.Empty;
                    Star5.Tag = string.Empty;
                    break;
                case 4:
                    Star1.Tag = "#e83a91";
                    Star2.Tag = "#e83a91";
                    Star3.Tag = "#e83a91";
                    Star4.Tag = "#e83a91";
                    Star5.Tag = string.Empty;
                    break;
                case 5:
                    Star1.Tag = "#e83a91";
                    Star2.Tag = "#e83a91";
                    Star3.Tag = "#e83a91";
                    Star4.Tag = "#e83a91";
                    Star5.Tag = "#e83a91";
                    break;
            }
        }
        private void OnStarClick(object sender, System.Windows.RoutedEventArgs e)
        {
            string buttonName = ((System.Windows.Controls.Button)sender).Name;
            if (buttonName == "btnGood")
            {
                viewModel.Rating = 1;
                return;
            }
            else
                if (buttonName == "btnVeryGood")
            {
                viewModel.Rating = 2;
                return;
            }
            else
                if (buttonName == "btnMasterpiece")
            {
                viewModel.Rating = 3;
                return;
            }
            else
                if (buttonName == "btnPerfect")
            {
                viewModel.Rating = 4;
                return;
            }
            else if (buttonName == "btnExcellent")
            {
                viewModel.Rating = 5;
            }
        }
        private void OnOptionChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            viewModel.IsSubmitted = true;
        }
        private void OnOptionUnchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            viewModel.IsSubmitted = false;
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/AlvaTix;component/Utils/DownloadProgressDialog.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    TopCloseButton = ((System.Windows.Controls.Button)(target));
                    TopCloseButton.Click += new System.Windows.RoutedEventHandler(OnCloseClick);
                    return;
                case 2:
                    ((System.Windows.Controls.Image)(target)).ImageFailed += new System.EventHandler<System.Windows.ExceptionRoutedEventArgs>(OnThumbnailImageFailed);
                    return;
                case 3:
                    Star1 = ((StyledButton)(target));
                    return;
                case 4:
                    Star2 = ((StyledButton)(target));
                    return;
                case 5:
                    Star3 = ((StyledButton)(target));
                    return;
                case 6:
                    Star4 = ((StyledButton)(target));
                    return;
                case 7:
                    Star5 = ((StyledButton)(target));
                    return;
                case 8:
                    PreviewBrowser = ((System.Windows.Controls.WebBrowser)(target));
                    return;
                case 9:
                    OptionCheckBox = ((System.Windows.Controls.CheckBox)(target));
                    OptionCheckBox.Checked += new System.Windows.RoutedEventHandler(OnOptionChecked);
                    OptionCheckBox.Unchecked += new System.Windows.RoutedEventHandler(OnOptionUnchecked);
                    return;
                case 10:
                    SubmitButton = ((System.Windows.Controls.Button)(target));
                    SubmitButton.Click += new System.Windows.RoutedEventHandler(OnSubmitClick);
                    return;
                case 11:
                    ContentGrid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 12:
                    BottomCloseButton = ((System.Windows.Controls.Button)(target));
                    BottomCloseButton.Click += new System.Windows.RoutedEventHandler(OnCloseClick);
                    return;
            }
            this.contentLoaded = true;
        }
    }
}
