using System;

namespace TalveVio.Mobile.Utilities.MP4
{
    /// <summary>
    /// A chapter read from an MP4 file.
    /// </summary>
    public class ChapterInfo
    {
        public string Title { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }
    }
}
