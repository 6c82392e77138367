/*
 * One content section of an ebook sample, holding a file path, its HTML and two length figures;
 * parse errors inside it are marked handled so deserialization continues.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TalveVio.Mobile.Services.Remote
{
    public class EBookSampleContent
    {
        public string FilePath { get; set; }

        public string HtmlContent { get; set; }

        public int Length { get; set; }

        public int StartLength { get; set; }

        [OnError]
        internal void OnError(StreamingContext context, ErrorContext errorContext)
        {
            errorContext.Handled = true;
        }
    }
}
