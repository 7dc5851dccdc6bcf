namespace valtara.DataAccess.WebService
{
    /// <summary>
    /// The output of one call of a batch: the call's method name and its whole reply.
    /// </summary>
    public sealed class MultipleRequestOutputResponse
    {
        public string RequestName { get; set; }

        public object RequestOutputData { get; set; }
    }
}
