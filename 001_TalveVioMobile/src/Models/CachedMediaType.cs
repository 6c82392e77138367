/*
 * Kinds of cached media; Audio is 0 here but 1 in BookType.
 */
namespace TalveVio.Mobile.Models
{
    public enum CachedMediaType
    {
        Audio,
        EBook,
        Magazine
    }
}
