using System.Collections.Generic;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService
{
    /// <summary>
    /// A batch of calls sent in one post; compressed asks for a deflated reply.
    /// </summary>
    public sealed class MultipleRequestServerRequest
    {
        public MultipleRequestServerRequest(string name, int compressed, int count, List<ServerRequest> requests)
        {
            Name = name;
            Compressed = compressed;
            Count = count;
            Requests = requests;
        }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("compressed")]
        public int Compressed { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("requests")]
        public List<ServerRequest> Requests { get; set; }
    }
}
