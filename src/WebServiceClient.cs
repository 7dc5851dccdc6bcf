/*
 * Posts requests to one base URL over HTTP and reads the replies as raw JSON, typed ServerResponse
 * objects, plain deserialized objects or a batch response. Every call builds a fresh HttpClient,
 * writes the action, method and JSON data as a URL-encoded form string, and, when a ServiceLink is
 * given, adds signature headers to that client before posting. The raw SendAsync does the posting
 * for the other single-request methods; SendMultipleAsync posts on its own and can inflate a
 * compressed reply. Errors while posting or parsing come back as null, default values or a failed
 * status with CodeMinus99.
 */
using valtara.DataAccess.WebService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// MyBook ServerApi Helper
/// </summary>
public sealed class WebServiceClient
{
    readonly string baseUrl;

    public WebServiceClient(string api)
    {
        this.baseUrl = api;
    }

    /// <summary>
    /// Signs the exact form body: CryptoHelper.ComputeHmacSha256 gets the link's Label, its
    /// DefaultLabel and the Base64 of the UTF-8 body, with the link's Url as the second argument;
    /// Label is sent as X-Timestamp and DefaultLabel as X-Nonce. The headers sit on
    /// DefaultRequestHeaders, which serve only this one request because each call builds its own
    /// client.
    /// </summary>
    private void AddSignatureHeaders(HttpClient http, string orgParam, ServiceLink link)
    {
        var timestamp = link.Label;
        var timenonce = link.Url;
        var nonce = Convert.ToBase64String(Encoding.UTF8.GetBytes(orgParam));

        var sign = CryptoHelper.ComputeHmacSha256(timestamp + link.DefaultLabel + nonce, timenonce);

        http.DefaultRequestHeaders.Add("X-Signature", sign);
        http.DefaultRequestHeaders.Add("X-Timestamp", timestamp);
        http.DefaultRequestHeaders.Add("X-Nonce", link.DefaultLabel);
    }

    /// <summary>
    /// POST request to web server (raw response)
    /// </summary>
    /// <param name="request">request object containing "action", "method", "data"</param>
    /// <returns>raw JSON string response</returns>
    public async Task<string> SendAsync(ServerRequest request)
    {
        string post;

        //-- serialize data for transfer
        post = JsonConvert.SerializeObject(request.ixx());

        try
        {
            var http = this._ClientHttp();

            var originParameter = this.BuildPostContent(request.ije(), request.ijf(), post);

            HttpContent content = new StringContent(originParameter, Encoding.UTF8, "application/json");

            if (request.ixy() != null)
                AddSignatureHeaders(http, originParameter, request.ixy());

            var uri = $"{this.baseUrl}?a={request.ije()}&m={request.ijf()}";
            Console.WriteLine($"client url : {uri}");
            var sentMessage = await http.PostAsync(uri, content);
            // The body is returned whatever the HTTP status code is; any exception in the post,
            // such as a network or certificate failure, yields null.
            return await sentMessage.Content.ReadAsStringAsync();
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// POST request to web server
    /// </summary>
    /// <returns>ServerResponse<T></returns>
    public async Task<ServerResponse<T>> SendAsync<T>(ServerRequest request)
    {
        try
        {
            var rawJSON = await this.SendAsync(request);

            // A null from the raw send or an empty body becomes a failed status with CodeMinus99
            // and a StringTable message, with default(T) as data.
            if (rawJSON == null || rawJSON.Length == 0)
                return new ServerResponse<T>(new ResponseStatus(false, StringTable.bti(-2033475179), valtara.Business.Failure.ErrorCodes.CodeMinus99, string.Empty), default(T));

            return JsonConvert.DeserializeObject<ServerResponse<T>>(rawJSON);
        }
        catch (Exception e)
        {
            // Exceptions, such as malformed JSON, are reported the same way but carry the
            // exception's message.
            return new ServerResponse<T>(new ResponseStatus(false, e.Message, valtara.Business.Failure.ErrorCodes.CodeMinus99, string.Empty), default(T));
        }
    }

    /// <summary>
    /// POST request to web server
    /// </summary>
    /// <returns>deserialized response</returns>
    public async Task<T> SendAndDeserializeAsync<T>(ServerRequest request)
    {
        try
        {
            var rawJSON = await this.SendAsync(request);

            // An empty reply and a parse error both give default(T), for example null for a class
            // or 0 for int.
            if (rawJSON == null || rawJSON.Length == 0)
                return default(T);

            return JsonConvert.DeserializeObject<T>(rawJSON);
        }
        catch (Exception)
        {
            return default(T);
        }
    }

    /// <summary>
    /// POST request to web server (raw response)
    /// </summary>
    /// <returns>raw JSON string response</returns>
    async public Task<string> SendAndDeserializeAsync(ServerRequest request)
    {
        try
        {
            var rawJSON = await SendAsync(request);

            // Only passes the raw reply through, turning an empty string into null so empty and
            // failed sends look alike.
            if (rawJSON == null || rawJSON.Length == 0)
            {
                return null;
            }

            return rawJSON;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// POST request to "multiple" action of web server
    /// </summary>
    /// <param name="requests">array of requests with "action", "method", "data" used for serialize request</param>
    /// <param name="useCompression">when set, the response is read as deflate-compressed data</param>
    /// <returns>MultipleRequestServerResponse</returns>
    async public Task<MultipleRequestServerResponse> SendMultipleAsync(List<ServerRequest> requests, bool useCompression, ServiceLink credentials)
    {
        //-- serialize data for transfer
        var postData = JsonConvert.SerializeObject(new MultipleRequestServerRequest("request", useCompression ? 1 : 0, requests.Count(), requests));

        try
        {
            var data = string.Empty;
            var client = _ClientHttp();

            // The batch always goes out as action "x" and method "g" and is posted to baseUrl
            // without a query string.
            var wrapInPlainText = this.BuildPostContent("x", "g", postData);

            if (credentials != null)
                AddSignatureHeaders(client, wrapInPlainText, credentials);

            var response =
                await client.PostAsync(baseUrl, new StringContent(wrapInPlainText, Encoding.UTF8, "application/json"));

            //--- hack for feature client compressed data
            if (useCompression)
            {
                var stream = await response.Content.ReadAsStreamAsync();
                // DeflateStream decodes raw deflate data, so the two leading bytes of the reply
                // are read and dropped before inflating.
                stream.ReadByte();
                stream.ReadByte();
                using (var cs = new DeflateStream(stream, CompressionMode.Decompress))
                using (var sr = new StreamReader(cs))
                {
                    data = sr.ReadToEnd();
                }

            }
            else
            {
                data = await response.Content.ReadAsStringAsync();
            }

            // An empty reply becomes a failed status with 0 and null as the response's other
            // arguments.
            if (data == null || data.Length == 0)
                return new MultipleRequestServerResponse(new ResponseStatus(false, StringTable.bti(-2033475179), valtara.Business.Failure.ErrorCodes.CodeMinus99, string.Empty), 0, null);

            return JsonConvert.DeserializeObject<MultipleRequestServerResponse>(data);
        }
        catch (Exception e)
        {
            return new MultipleRequestServerResponse(new ResponseStatus(false, e.Message, valtara.Business.Failure.ErrorCodes.CodeMinus99, string.Empty), 0, null);
        }

    }

    /// <summary>
    /// Builds the body as a URL-encoded form: action "x", method "g" and content "{}" give
    /// "action=x&amp;method=g&amp;data=%7B%7D". nameof yields the parameter names, so renaming a
    /// parameter changes the field name sent.
    /// </summary>
    string BuildPostContent(string action, string method, string content)
    {
        var builder = new StringBuilder();
        builder.AppendFormat("{0}={1}", nameof(action), WebUtility.UrlEncode(action));
        builder.AppendFormat("&{0}={1}", nameof(method), WebUtility.UrlEncode(method));
        builder.AppendFormat("&{0}={1}", "data", WebUtility.UrlEncode(content));
        return builder.ToString();
    }

    System.Net.Http.HttpClient _ClientHttp()
    {
        var userAgent = AppPaths.BaseFolderName;
        // The certificate callback accepts a server certificate only when the platform reports no
        // SSL policy errors.
        var client = new HttpClient(new HttpClientHandler()
        {
            ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) =>
            {
                return policyErrors == SslPolicyErrors.None;
            }
        });

        client.DefaultRequestHeaders.UserAgent.ParseAdd(userAgent);

        return client;
    }

}

/// <summary>
/// Writes a bool as JSON 1 or 0; on reading, only a token whose text is "1", number or string,
/// gives true, so 2, 0 or JSON true all read as false.
/// </summary>
sealed class BoolIntConverter : Newtonsoft.Json.JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteValue((bool)value == true ? 1 : 0);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var value = reader.Value;
        return value.ToString() == "1";
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(bool);
    }
}
