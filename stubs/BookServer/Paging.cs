// Stand-in for the app's REST API and blob storage (not the real backend): the store's paging:
// currentPage is 1-based, and pageSize 0 means the whole list.
namespace BookServer
{
    public static class Paging
    {
        public static IEnumerable<T> Page<T>(this IEnumerable<T> items, int currentPage, int pageSize)
        {
            return pageSize <= 0 ? items : items.Skip((Math.Max(currentPage, 1) - 1) * pageSize).Take(pageSize);
        }
    }
}
