/*
 * View model for one filter menu entry. It holds a selection flag, a title and a list of
 * collection item view models, plus labels and enable flags for create and manage buttons.
 * Replacing the list makes every item raise a change notification before this object raises its
 * own. ManageLabel depends on the edit mode of the first item.
 */
using System.Collections.Generic;

internal sealed class FilterMenuItem : ObservableObject
{
    private List<CollectionItemViewModel> filterCollectionMenu;
    private bool isMouseOver;
    private bool selected;
    private string title;
    /// <summary>
    /// No setter exists, so CreateLabel keeps the value set here for the object's lifetime.
    /// </summary>
    private string createLabel = string.Concat("", "".Localize());
    private string manageLabel = "".Localize();
    private bool isEnabledCreateButton = true;
    private bool isEnableManageButton = true;

    public FilterMenuItem(bool selected, string title, List<CollectionItemViewModel> filterCollectionMenu)
    {
        Selected = selected;
        Title = title;
        // Assigned through the property, so the constructor also notifies each item; a null list
        // here makes NotifyMenuItems throw.
        FilterCollectionMenu = filterCollectionMenu;
    }

    /// <summary>
    /// Selected and Title raise no change notification, so bindings see new values only when they
    /// read again.
    /// </summary>
    public bool Selected
    {
        get { return selected; }
        set { selected = value; }
    }

    public string Title
    {
        get { return title; }
        set { title = value; }
    }

    public List<CollectionItemViewModel> FilterCollectionMenu
    {
        get { return filterCollectionMenu; }
        set
        {
            filterCollectionMenu = value;
            NotifyMenuItems();
            RaisePropertyChanged("");
        }
    }

    public string CreateLabel
    {
        get { return createLabel; }
    }

    public string ManageLabel
    {
        get
        {
            // Only the first item's IsEditMode is checked; an empty list returns the stored label.
            if (FilterCollectionMenu.Count > 0)
            {
                if (FilterCollectionMenu[0].IsEditMode)
                {
                    return "".Localize();
                }
                return manageLabel;
            }
            return manageLabel;
        }
        set
        {
            manageLabel = value;
            RaisePropertyChanged("");
        }
    }

    public bool IsEnabledCreateButton
    {
        get { return isEnabledCreateButton; }
        set
        {
            isEnabledCreateButton = value;
            RaisePropertyChanged("");
        }
    }

    public bool IsEnableManageButton
    {
        get { return isEnableManageButton; }
        set
        {
            isEnableManageButton = value;
            RaisePropertyChanged("");
        }
    }

    public bool IsMouseOver
    {
        get { return isMouseOver; }
        set
        {
            isMouseOver = value;
            RaisePropertyChanged("");
        }
    }

    /// <summary>
    /// Runs before this object's own notification in the FilterCollectionMenu setter, so items
    /// refresh first.
    /// </summary>
    private void NotifyMenuItems()
    {
        foreach (CollectionItemViewModel item in FilterCollectionMenu)
        {
            item.RaisePropertyChanged("");
        }
    }
}
