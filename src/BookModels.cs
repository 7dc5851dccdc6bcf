using System;
using System.Collections.Generic;

/// <summary>
/// What opening an EPUB book gives the reader; fwg is its title. The book's id, the folder its
/// content files were unpacked to, and its spine (the reading order, efm()) go with it.
/// </summary>
internal sealed class BookInfo
{
    public string fwg;
    public string BookID;
    public string ContentFolder;
    public List<EpubContentFile> Spine = new List<EpubContentFile>();

    public List<EpubContentFile> efm() { return Spine; }
}

/// <summary>
/// One file of an EPUB book's spine; bkf() is its href inside the book.
/// </summary>
internal sealed class EpubContentFile
{
    public string Href;

    public string bkf() { return Href; }
}

/// <summary>
/// A book's details as the service describes them, before they are stored as a Book.
/// </summary>
internal sealed class BookDataModel
{
}

/// <summary>
/// A table-of-contents entry of a PDF book.
/// </summary>
internal sealed class PdfToc
{
    public string Title { get; set; }
    public int PageNumber { get; set; }
}

/// <summary>
/// The size of a rendered page.
/// </summary>
internal sealed class PageLayout
{
    public double Width;
    public double Height;
}

/// <summary>
/// An interactive area of a page (a link, an image, a media or a text mark) read from a book's
/// structure.
/// </summary>
internal sealed class ChapterItem
{
    public string ClassName;
    public string Name;
    public string Value;
    public string Extra;
    public string Link;
    public string Kind;
    public string Source;
    public string Url;
    public string ets;
    public string etv;
    public int Index;
    public int Page;
    public int X;
    public int Y;
    public int Width;
    public int Height;
    public bool FirstFlag;
    public bool SecondFlag;
    public bool ThirdFlag;
    public bool FourthFlag;
    public bool FifthFlag;
    public bool HasLink;
}

/// <summary>
/// A bookmark as the reader's bookmark menu shows it, with what deleting and renaming it does.
/// </summary>
public sealed class BookmarkMenuItem
{
    public string aty;
    public bool Editable;
    public Func<string, bool> OnDelete;
    public Func<string, string, bool> OnEdit;

    public BookmarkMenuItem(string title, bool editable, Func<string, bool> onDelete, Func<string, string, bool> onEdit)
    {
        aty = title;
        Editable = editable;
        OnDelete = onDelete;
        OnEdit = onEdit;
    }
}

/// <summary>
/// One file a transfer fetches: five text slots (what each holds is the loader's business) and
/// whether it is still to be fetched.
/// </summary>
internal sealed class RequestInfo
{
    private string firstText;
    private string secondText;
    private string thirdText;
    private string fourthText;
    private string fifthText;
    private bool isEnabled;

    public string FirstText() { return firstText; }
    public void SetFirstText(string value) { firstText = value; }
    public string SecondText() { return secondText; }
    public void SetSecondText(string value) { secondText = value; }
    public string ThirdText() { return thirdText; }
    public void SetThirdText(string value) { thirdText = value; }
    public string FourthText() { return fourthText; }
    public void SetFourthText(string value) { fourthText = value; }
    public string FifthText() { return fifthText; }
    public void SetFifthText(string value) { fifthText = value; }
    public bool GetIsEnabled() { return isEnabled; }
    public void SetIsEnabled(bool value) { isEnabled = value; }
}

/// <summary>
/// States of a transfer as its events report them.
/// </summary>
internal enum LoadStatus
{
    Waiting,
    Downloading,
    Paused,
    Cancelled,
    Completed,
    Failed
}

/// <summary>
/// Marks the view model that hosts a bookshelf.
/// </summary>
internal interface IBookShelfHost
{
}
