/// <summary>
/// The file-type text of a PDF book, as Book.FileType and AlterFileType hold it.
/// </summary>
internal static class Con
{
    public static readonly string pdf = StringTable.bti(-2033475344);
}
