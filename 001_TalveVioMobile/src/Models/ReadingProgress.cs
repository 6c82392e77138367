using System;

namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// How far the user is in one book. Status is "InProgress" or "Completed"; null counts
    /// as in progress.
    /// </summary>
    public class ReadingProgress
    {
        public string BookId { get; set; }

        public string Chapter { get; set; }

        public int Position { get; set; }

        public string Status { get; set; }

        public DateTime LastSync { get; set; }
    }
}
