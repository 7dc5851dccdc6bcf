/*
 * Picks a DataTemplate for a bookshelf entry. It looks up one of two resources from the container,
 * depending on whether the item's series name equals one fixed string.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Ui
{
	public sealed class SeriesTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			FrameworkElement element = container as FrameworkElement;
			BookShelfItem shelfItem = item as BookShelfItem;
			// Items that are not a BookShelfItem get no template.
			if (shelfItem == null)
			{
				return null;
			}
			if (shelfItem.SeriesName == StringTable.bti(-2033474988))
			{
				// FindResource searches up the element tree and then the application resources,
				// and throws if the key is not found.
				return element.FindResource(StringTable.bti(-2033500758)) as DataTemplate;
			}
			return element.FindResource(StringTable.bti(-2033500780)) as DataTemplate;
		}
	}
}
