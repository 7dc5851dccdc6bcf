/*
 * Holds one audio chapter from JSON, with duration read through IntegerJsonConverter.
 */
#pragma warning disable
using Newtonsoft.Json;

namespace valtara.Business.MyBook.Model
{
    // Audio chapter
    public class AudioChapter
    {
        [JsonProperty("chapter_id")]
        public int chapterId { get; set; }

        [JsonProperty("duration")]
        [JsonConverter(typeof(IntegerJsonConverter))]
        public int duration { get; set; }

        [JsonProperty("sequence_no")]
        public int sequenceNo { get; set; }

        /// <summary>
        /// Without JsonProperty, Newtonsoft matches this property by its own name.
        /// </summary>
        public int edition { get; set; }
    }
}
