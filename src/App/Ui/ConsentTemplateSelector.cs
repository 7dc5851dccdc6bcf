/*
 * Picks the data template for a FilterMenuItem from the container's resources. Unselected items
 * get one template, while selected items get one of two, depending on whether the title equals a
 * given localized string; any other item gets null.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Ui
{
    internal sealed class ConsentTemplateSelector : DataTemplateSelector
    {
        public ConsentTemplateSelector() { }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            FilterMenuItem slideTabItem = item as FilterMenuItem;
            if (slideTabItem == null)
            {
                return null;
            }

            if (slideTabItem.Selected)
            {
                // The title is compared with the localized text, so the match follows the current
                // language.
                if (slideTabItem.Title == StringExtensions.Localize(StringTable.bti(-2033468419)))
                {
                    return element.FindResource(StringTable.bti(-2033515551)) as DataTemplate;
                }
                else
                {
                    return element.FindResource(StringTable.bti(-2033515574)) as DataTemplate;
                }
            }
            else
            {
                return element.FindResource(StringTable.bti(-2033501129)) as DataTemplate;
            }
        }
    }
}
