namespace valtara.DataAccess.WebService.MyBookAPI.Response
{
    /// <summary>
    /// Read from the whole reply, so status is the reply's own status.
    /// </summary>
    internal class BookDownloadStartResponse
    {
        public ResponseStatus status { get; set; }
    }
}
