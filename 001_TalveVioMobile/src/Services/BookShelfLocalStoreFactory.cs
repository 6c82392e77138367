/*
 * Picks the bookshelf store: a MemoryBookShelfLocalStore when the flag is true, otherwise an
 * EBookShelfDatabase.
 */
namespace TalveVio.Mobile.Services
{
    internal class BookShelfLocalStoreFactory : IBookShelfLocalStoreFactory
    {
        public IBookShelfLocalStore Create(bool UseInMemoryBookShelfStore)
        {
            if(UseInMemoryBookShelfStore)
            {
                return new MemoryBookShelfLocalStore();
            }
            return new EBookShelfDatabase();
        }
    }
}
