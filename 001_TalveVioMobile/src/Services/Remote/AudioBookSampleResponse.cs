/*
 * Carries the JSON response for an audiobook sample: the book's id and type, a file location and
 * three streaming URIs, each bound to a camel-case JSON name through JsonProperty.
 */
using Newtonsoft.Json;

namespace TalveVio.Mobile.Services.Remote
{
    public class AudioBookSampleResponse
    {
        [JsonProperty("bookId")]
        public string BookId { get; set; }

        [JsonProperty("bookType")]
        public string BookType { get; set; }

        [JsonProperty("dashStreamingUri")]
        public string DashStreamingUri { get; set; }

        [JsonProperty("fileCloudUri")]
        public string FileCloudUri { get; set; }

        [JsonProperty("hlsStreamingUri")]
        public string HlsStreamingUri { get; set; }

        [JsonProperty("smoothStreamingUri")]
        public string SmoothStreamingUri { get; set; }
    }
}
