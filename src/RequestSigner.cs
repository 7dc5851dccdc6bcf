using valtara.Business.MyBook.Model;

/// <summary>
/// Key material the reader hands to the renderer with a book.
/// </summary>
internal static class RequestSigner
{
    /// <summary>
    /// The optkey of the file the reader opens: the alternate file's when it is the one in use
    /// (isUseAlter 1), else the main file's.
    /// </summary>
    public static string ComputeBookKey(Book book)
    {
        return book.isUseAlter == 1 ? book.AlterEncOptkey : book.EncOptkey;
    }
}
