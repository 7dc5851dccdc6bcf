/*
 * Holds an index and a selected flag behind plain get and set methods. They start at zero and
 * false.
 */
using valtara.Business.MyBook.Model;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using Microsoft.Win32;

internal sealed class SelectionState
{
    private int index;

    private bool selected;
    
    public SelectionState() { }
    public int GetIndex()
    {
        return index;
    }
    public void SetIndex(int value)
    {
        this.index = value;
    }
    public bool IsSelected()
    {
        return selected;
    }
    public void SetSelected(bool value)
    {
        this.selected = value;
    }
}
