/*
 * Metadata for a streamed EPUB, as returned and cached by
 * EbookStreamService.GetEbookMetadataAsync. Each property is bound to an explicit camel-case JSON
 * name, and two of them differ from their property names: sectionMetas fills SectionDetails and
 * bookLength fills TotalCharacterCount.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalveVio.Mobile.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TalveVio.Mobile.Services.Remote
{
    public class EPubBookMetadata
    {
        [JsonProperty("author")]
        public string Author { get; set; }

        [JsonProperty("authors")]
        public string[] Authors { get; set; }

        [JsonProperty("fonts")]
        public IDictionary<string, string> Fonts { get; set; }

        [JsonProperty("hasToc")]
        public bool HasTOC { get; set; }

        [JsonProperty("navigationItems")]
        public EPubNavigationItem[] NavigationItems { get; set; }

        [JsonProperty("sectionMetas")]
        public IList<Section> SectionDetails { get; set; }

        [JsonProperty("styleSheets")]
        public IDictionary<string, string> StyleSheets { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("bookLength")]
        public int TotalCharacterCount { get; set; }

        /// <summary>
        /// Marks every deserialization error inside this object as handled, so a bad field is
        /// skipped and left at its default instead of failing the whole response.
        /// </summary>
        [OnError]
        internal void OnError(StreamingContext context, ErrorContext errorContext)
        {
            errorContext.Handled = true;
        }
    }
}
