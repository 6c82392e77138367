/*
 * Deserialization target for an ebook sample, with content sections under contents and book
 * metadata under meta. OnError marks read errors handled, so Json.NET skips a bad member rather
 * than throwing.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TalveVio.Mobile.Services.Remote
{
    public class EBookSample
    {
        [JsonProperty("contents")]
        public List<EBookSampleContent> SampleContents { get; set; }

        [JsonProperty("meta")]
        public EBookSampleMetadata SampleMetadata { get; set; }

        [OnError]
        internal void OnError(StreamingContext context, ErrorContext errorContext)
        {
            errorContext.Handled = true;
        }
    }
}
