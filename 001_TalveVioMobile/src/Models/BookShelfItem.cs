/*
 * Describes one owned book, whether ebook, audiobook or magazine. It holds the metadata, the
 * remote file and cover URIs, a local file path and streaming URIs for several formats. The shelf
 * stores serialize the whole object to JSON keyed by Id, so every property here survives a save
 * and load.
 */
using System;
using System.Collections.Generic;

namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A book on the signed-in user's shelf, with what the readers and the player need to open it.
    /// </summary>
    public class BookShelfItem
    {
        /// <summary>
        /// Key in the shelf stores; saving another item with the same Id replaces the stored one.
        /// </summary>
        public string Id { get; set; }

        public string Title { get; set; }

        public string SubTitle { get; set; }

        public string Summary { get; set; }

        public IEnumerable<Person> Authors { get; set; }

        public IEnumerable<string> Subjects { get; set; }

        public string BookFileUri { get; set; }

        public long BookFileSize { get; set; }

        public string BookFileLocalPath { get; set; }

        public string CoverImageFileUri { get; set; }

        public string ContentMetaJson { get; set; }

        public string DashStreamingUri { get; set; }

        public string HlsStreamingUri { get; set; }

        public string SmoothStreamingUri { get; set; }

        public bool HasToC { get; set; }

        public bool ForceLandscapeMode { get; set; }

        public DateTime CreatedDate { get; set; }

        public string Language { get; set; }

        /// <summary>
        /// Kept as text, unlike CreatedDate, so no date parsing applies to it here.
        /// </summary>
        public string PublishedDate { get; set; }

        public string Publisher { get; set; }

        public BookType BookType { get; set; }
    }
}
