/// <summary>
/// Adds nothing to its base; the base URL is passed through unchanged.
/// </summary>
internal sealed class ConsentClient : WebServiceCaller2
{
    public ConsentClient(string baseUrl) : base(baseUrl)
    {
    }
}
