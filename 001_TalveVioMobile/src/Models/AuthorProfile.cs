using System.Collections.Generic;

namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// An author with the books in the store.
    /// </summary>
    public class AuthorProfile
    {
        public string Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string ProfilePictureUrl { get; set; }

        public string Biography { get; set; }

        public IEnumerable<BookInfo> BooksByAuthor { get; set; }
    }
}
