namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// An author of a book.
    /// </summary>
    public class Person
    {
        public string Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// The display name, as the store lists show it.
        /// </summary>
        public override string ToString()
        {
            return FirstName + " " + LastName;
        }
    }
}
