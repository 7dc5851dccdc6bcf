// Stand-in for the VirtualizingWrapPanel package, which the registry does not serve: the one type
// the program names, an ItemsControl that virtualizes its items as far as WPF itself offers. Its
// default look (Themes/Generic.xaml) lays the items out in a recycling VirtualizingStackPanel
// inside a ScrollViewer; the items are stacked, not wrapped.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace WpfToolkit.Controls
{
    public class VirtualizingItemsControl : ItemsControl
    {
        static VirtualizingItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VirtualizingItemsControl), new FrameworkPropertyMetadata(typeof(VirtualizingItemsControl)));
        }

        /// <summary>
        /// A template given by the page may wrap the items in a ScrollViewer of its own; the panel
        /// only virtualizes when that ScrollViewer scrolls by content.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (VisualTreeHelper.GetChildrenCount(this) > 0 && VisualTreeHelper.GetChild(this, 0) is ScrollViewer scrollViewer)
            {
                scrollViewer.CanContentScroll = true;
            }
        }
    }
}
