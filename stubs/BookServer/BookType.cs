// Stand-in for the app's REST API and blob storage (not the real backend): the kinds of book,
// sent by name ("Ebook", "Audio", "Magazine") as the app's enum expects.
namespace BookServer
{
    public enum BookType
    {
        Ebook,
        Audio,
        Magazine
    }
}
