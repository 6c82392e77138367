/*
 * One table-of-contents entry in ebook sample metadata, pointing to a file path and anchor. Nested
 * items are kept as untyped objects, and parse errors inside an entry are marked handled.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json.Serialization;

namespace TalveVio.Mobile.Services.Remote
{
    public class NavigationItem
    {
        public string Anchor { get; set; }

        public string FilePath { get; set; }

        public bool IsLinkItem { get; set; }

        public List<object> NestedItems { get; set; }

        public string Title { get; set; }

        [OnError]
        internal void OnError(StreamingContext context, ErrorContext errorContext)
        {
            errorContext.Handled = true;
        }
    }
}
