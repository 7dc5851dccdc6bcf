/*
 * Holds a titled group of bookmark menu items; the list starts out null.
 */
using System.Collections.Generic;

public sealed class BookGroup
{
  public List<BookmarkMenuItem> Bookmarks;
  public string Title = string.Empty;
  public BookGroup(string title)
  {
    this.Title = title;
  }
}
