using System.Collections.Generic;

namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// What the store can be searched by.
    /// </summary>
    public class SearchOptions
    {
        public IEnumerable<string> Subjects { get; set; }
    }
}
