/*
 * Kinds of book on the shelf; the order differs from CachedMediaType.
 */
namespace TalveVio.Mobile.Models
{
    public enum BookType
    {
        Ebook,
        Audio,
        Magazine
    }
}
