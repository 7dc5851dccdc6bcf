/*
 * Holds the bundle information JSON as parsed by Newtonsoft. Both integer fields go through
 * IntegerJsonConverter, and the type list is typed as object, so Newtonsoft keeps whatever JSON
 * shape arrives as a token.
 */
#pragma warning disable
using Newtonsoft.Json;

namespace valtara.Business.Bundle.Model
{
    // Bundle information
    internal class BundleInformationModel
    {
        public BundleInformationModel()
        {
        }

        [JsonProperty("server_datetime")]
        public string ServerDateTime { get; set; }

        [JsonProperty("bundle_show_type")]
        [JsonConverter(typeof(IntegerJsonConverter))]
        public int BundleShowType { get; set; }

        [JsonProperty("bundle_type_default")]
        [JsonConverter(typeof(IntegerJsonConverter))]
        public int BundleTypeDefault { get; set; }

        [JsonProperty("bundle_type_list")]
        public object BundleTypeList { get; set; }
    }
}
