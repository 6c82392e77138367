using System;

namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A chapter of an audiobook with its start and end in the audio.
    /// </summary>
    public class AudioBookChapter
    {
        public string Title { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public TimeSpan Duration => EndTime - StartTime;
    }
}
