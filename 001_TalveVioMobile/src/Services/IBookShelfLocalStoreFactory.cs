/*
 * Creates a shelf store, held in memory or not according to the flag.
 */
namespace TalveVio.Mobile.Services
{
    public interface IBookShelfLocalStoreFactory
    {
        IBookShelfLocalStore Create(bool UseInMemoryBookShelfStore);
    }
}
