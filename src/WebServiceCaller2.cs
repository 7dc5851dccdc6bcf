using valtara;
using valtara.DataAccess.WebService;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Base for service callers; the form posts go through one WebServiceClient bound to the base
/// address given at construction, the account calls through CreateHttpClient.
/// </summary>
abstract class WebServiceCaller2
{
    private readonly WebServiceClient httpHelper;

    /// <summary>
    /// The base address; the account calls go to Path (and PathV2) under it.
    /// </summary>
    protected readonly string Server;
    protected readonly string Path = "Account?version=1";
    protected readonly string PathV2 = "Account?version=2";

    public WebServiceCaller2(string baseAddress)
    {
        httpHelper = new WebServiceClient(baseAddress);
        Server = baseAddress;
    }

    /// <summary>
    /// A client on Server that asks for JSON and sends the version header.
    /// </summary>
    protected HttpClient CreateHttpClient(string versionHeader)
    {
        var client = new HttpClient(new RequestNameHandler()) { BaseAddress = new Uri(Server) };
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        client.DefaultRequestHeaders.Add(versionHeader, Common.headerVersion);
        return client;
    }

    /// <summary>
    /// Adds the credential header, the client version when asked, and the user agent.
    /// </summary>
    protected HttpClient CreateHttpClient(string versionHeader, string credentialHeader, bool withClientVersion, string userAgentHeader)
    {
        var client = CreateHttpClient(versionHeader);
        client.DefaultRequestHeaders.Add(credentialHeader, Common.headerCredential);
        if (withClientVersion)
            client.DefaultRequestHeaders.Add(Common.d4cxClientVersion, Common.d4cversionno);
        client.DefaultRequestHeaders.Add(userAgentHeader, "U4/W 1.0");
        return client;
    }

    /// <summary>
    /// Nothing beyond CreateHttpClient's headers is needed for a login: the request class is named
    /// for every post (RequestNameHandler).
    /// </summary>
    protected void __Login(HttpClient client, object request)
    {
    }

    /// <summary>
    /// Every account call posts to the same Path, so each names its request class in X-Request.
    /// </summary>
    private sealed class RequestNameHandler : DelegatingHandler
    {
        public RequestNameHandler() : base(new HttpClientHandler())
        {
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Content is ObjectContent content)
                request.Headers.Add("X-Request", content.ObjectType.Name);
            return base.SendAsync(request, cancellationToken);
        }
    }

    private WebServiceClient webService()
    {
        return httpHelper;
    }

    public async Task<ServerResponse<T>> SendAsync<T>(string actionName, string relativePath,
            object data, ServiceLink link)
    {
        var req = new ServerRequest(actionName, relativePath, data, link);
        var res = await webService().SendAsync<T>(req);
        return res;
    }
    /// <summary>
    /// Returns only the payload; the response status is dropped, so a failed call is
    /// indistinguishable from a null or default payload.
    /// </summary>
    public async Task<T> SendAndUnwrapAsync<T>(string actionName, string relativePath,
            object data, ServiceLink link)
    {
        var req = new ServerRequest(actionName, relativePath, data, link);
        var res = await webService().SendAsync<T>(req);
        return res.Data;
    }

    /// <summary>
    /// Reads the whole reply as T; an empty reply gives default(T).
    /// </summary>
    public async Task<T> SendAndDeserializeAsync<T>(string actionName, string relativePath,
            object data, ServiceLink link)
    {
        var req = new ServerRequest(actionName, relativePath, data, link);
        return await webService().SendAndDeserializeAsync<T>(req);
    }

    /// <summary>
    /// Non-generic overload returns the raw string result instead of a typed ServerResponse.
    /// </summary>
    public async Task<string> SendAsync(string actionName, string relativePath,
            object data, ServiceLink link)
    {
        var req = new ServerRequest(actionName, relativePath, data, link);
        var res = await webService().SendAndDeserializeAsync(req);
        return res;
    }

    /// <summary>
    /// Passes false as the second argument for every batch sent through this base.
    /// </summary>
    public async Task<MultipleRequestServerResponse> SendMultipleAsync(
            List<ServerRequest> requestList, ServiceLink link)
    {
        var res = await webService().SendMultipleAsync(requestList, false, link);
        return res;
    }
}
