using System.Collections.Generic;

namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// Title, authors and cover of an EPUB file.
    /// </summary>
    public class EPubBookMeta
    {
        public string Title { get; set; }

        public string Author { get; set; }

        public List<string> Authors { get; set; }

        public byte[] CoverImage { get; set; }
    }
}
