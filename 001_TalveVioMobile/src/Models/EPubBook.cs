using System.Collections.Generic;

namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A whole EPUB book read into memory: its sections as body HTML with images inlined,
    /// and the character counts that reading progress is measured in.
    /// </summary>
    public class EPubBook
    {
        public string Title { get; set; }

        public string Author { get; set; }

        public List<string> Authors { get; set; }

        public byte[] CoverImage { get; set; }

        public List<EPubNavigationItem> NavigationItems { get; set; }

        public List<EpubContentElement> ContentElements { get; set; }

        public List<EbookSection> Sections { get; set; }

        public Dictionary<string, string> Images { get; set; }

        public Dictionary<string, string> StyleSheets { get; set; }

        public Dictionary<string, byte[]> Fonts { get; set; }

        public int BookCharacterCount { get; set; }
    }
}
