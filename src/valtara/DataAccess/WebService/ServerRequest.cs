using Newtonsoft.Json;

namespace valtara.DataAccess.WebService
{
    /// <summary>
    /// One call to the service: its action, method and data, and the link that signs it (never
    /// serialized). In a batch it is sent as {"action", "method", "data"}.
    /// </summary>
    public sealed class ServerRequest
    {
        [JsonProperty("action")]
        private readonly string action;
        [JsonProperty("method")]
        private readonly string method;
        [JsonProperty("data")]
        private readonly object data;
        private readonly ServiceLink link;

        public ServerRequest(string action, string method, object data, ServiceLink link)
        {
            this.action = action;
            this.method = method;
            this.data = data;
            this.link = link;
        }

        public string ije() => action;

        public string ijf() => method;

        public object ixx() => data;

        public ServiceLink ixy() => link;
    }
}
