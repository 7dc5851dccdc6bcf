namespace valtara.DataAccess.WebService.StoreAPI.Response
{
    /// <summary>
    /// The newest app version, whether this one must update, and where the update is downloaded.
    /// </summary>
    internal class GetLatestAutoUpdateAppVerResponse
    {
        public string UWPAutoUpdateAppVer { get; set; }

        public bool UWPNeedUpdateApp { get; set; }

        public string UWPAutoUpdateAppUrl { get; set; }
    }
}
