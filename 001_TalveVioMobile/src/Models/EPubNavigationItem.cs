using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// An entry of an e-book's table of contents. A header has no file to open; a link points at a
    /// section file and an anchor in it.
    /// </summary>
    public class EPubNavigationItem
    {
        [JsonConstructor]
        public EPubNavigationItem()
        {
        }

        public EPubNavigationItem(string title, List<EPubNavigationItem> nestedItems)
        {
            Title = title;
            NestedItems = nestedItems;
        }

        public EPubNavigationItem(string title, string filePath, string anchor, List<EPubNavigationItem> nestedItems)
            : this(title, nestedItems)
        {
            FilePath = filePath;
            Anchor = anchor;
            IsLinkItem = true;
        }

        public string Anchor { get; set; }

        public string FilePath { get; set; }

        public bool IsLinkItem { get; set; }

        public List<EPubNavigationItem> NestedItems { get; set; }

        public string Title { get; set; }
    }
}
