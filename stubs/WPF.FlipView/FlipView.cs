// Stand-in for the WPF.FlipView package, which the registry does not serve: a page-flipping control
// with the members the reader calls. It is a Selector that shows its selected item alone, in a
// ScrollViewer for pages larger than the view, with a previous and a next button at its sides and
// an optional slide when the page changes (Themes/Generic.xaml holds its look).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace WPF.FlipView
{
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_Content", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_PreviousButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_NextButton", Type = typeof(ButtonBase))]
    public class FlipView : Selector
    {
        private ScrollViewer scrollViewer;
        private ContentPresenter content;
        private ButtonBase previousButton;
        private ButtonBase nextButton;
        private bool showNavigationButton = true;
        private int shownIndex = -1;

        static FlipView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlipView), new FrameworkPropertyMetadata(typeof(FlipView)));
        }

        /// <summary>Told of each page move made through the control.</summary>
        public FlipviewPageChangeCallback Callback { get; set; }

        /// <summary>Slide the new page in when the selection changes.</summary>
        public bool isEnableTransition { get; set; }

        /// <summary>Show the next selection change without the slide; reset after it.</summary>
        public bool skipAnimation { get; set; }

        public override void OnApplyTemplate()
        {
            if (previousButton != null)
                previousButton.Click -= OnPreviousButtonClick;
            if (nextButton != null)
                nextButton.Click -= OnNextButtonClick;
            base.OnApplyTemplate();
            scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            content = GetTemplateChild("PART_Content") as ContentPresenter;
            previousButton = GetTemplateChild("PART_PreviousButton") as ButtonBase;
            nextButton = GetTemplateChild("PART_NextButton") as ButtonBase;
            if (previousButton != null)
                previousButton.Click += OnPreviousButtonClick;
            if (nextButton != null)
                nextButton.Click += OnNextButtonClick;
            setShowNavigationButton(showNavigationButton);
        }

        /// <summary>Moves to the next item; on the last one, tells the callback instead.</summary>
        public void MoveNextPage()
        {
            if (SelectedIndex < Items.Count - 1)
            {
                SelectedIndex++;
                Callback?.onMoveNextPage(SelectedIndex);
            }
            else
            {
                Callback?.onClickPreviousFinalPage();
            }
        }

        /// <summary>Moves to the previous item; on the first one, tells the callback instead.</summary>
        public void MovePreviousPage()
        {
            if (SelectedIndex > 0)
            {
                SelectedIndex--;
                Callback?.onMovePreviousPage(SelectedIndex);
            }
            else
            {
                Callback?.onClickNextFirstPage();
            }
        }

        /// <summary>Scrolls a page larger than the view by one screen, to the right when forwardly.</summary>
        public void ScrollToHorizontal(bool isForwardly)
        {
            if (scrollViewer == null)
                return;
            if (isForwardly)
                scrollViewer.PageRight();
            else
                scrollViewer.PageLeft();
        }

        /// <summary>Scrolls a page larger than the view by one screen, up when forwardly (the Up key).</summary>
        public void ScrollToVertical(bool isForwardly)
        {
            if (scrollViewer == null)
                return;
            if (isForwardly)
                scrollViewer.PageUp();
            else
                scrollViewer.PageDown();
        }

        public void setShowNavigationButton(bool show)
        {
            showNavigationButton = show;
            Visibility visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (previousButton != null)
                previousButton.Visibility = visibility;
            if (nextButton != null)
                nextButton.Visibility = visibility;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            int index = SelectedIndex;
            scrollViewer?.ScrollToHome();
            if (isEnableTransition && !skipAnimation && shownIndex >= 0 && index >= 0 && content != null && ActualWidth > 0)
            {
                TranslateTransform transform = new TranslateTransform(index > shownIndex ? ActualWidth : -ActualWidth, 0);
                content.RenderTransform = transform;
                transform.BeginAnimation(TranslateTransform.XProperty,
                    new DoubleAnimation(0, TimeSpan.FromMilliseconds(250)) { EasingFunction = new QuadraticEase() });
            }
            skipAnimation = false;
            shownIndex = index;
        }

        private void OnPreviousButtonClick(object sender, RoutedEventArgs e)
        {
            MovePreviousPage();
        }

        private void OnNextButtonClick(object sender, RoutedEventArgs e)
        {
            MoveNextPage();
        }
    }
}
