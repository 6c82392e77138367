/*
 * Book-level metadata of an ebook sample: title, authors, cover, total length, navigation and
 * section entries, and fonts and stylesheets keyed by string. With no JsonProperty names, binding
 * relies on Json.NET's default matching, which ignores case. Parse errors inside it are marked
 * handled.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json.Serialization;

namespace TalveVio.Mobile.Services.Remote
{
    public class EBookSampleMetadata
    {
        public string Author { get; set; }

        public List<string> Authors { get; set; }

        public int BookLength { get; set; }

        public string CoverImage { get; set; }

        public Dictionary<string, string> Fonts { get; set; }

        public List<NavigationItem> NavigationItems { get; set; }

        public List<SectionMeta> SectionMetas { get; set; }

        public Dictionary<string, string> StyleSheets { get; set; }

        public string Title { get; set; }

        [OnError]
        internal void OnError(StreamingContext context, ErrorContext errorContext)
        {
            errorContext.Handled = true;
        }
    }
}
