// Stand-in for the app's REST API and blob storage (not the real backend): the in-memory state,
// seeded from the catalogue file. Every read and change of it holds Gate.
namespace BookServer
{
    public class ServerState
    {
        public ServerState(Catalogue catalogue)
        {
            this.AppConfig = catalogue.AppConfig;
            this.Authors = catalogue.Authors.ToDictionary(x => x.Id);
            this.Books = catalogue.Books.OrderByDescending(x => x.CreatedDate).ThenBy(x => x.Title).ToList();
            foreach (var seed in catalogue.Users)
            {
                var user = new UserAccount
                {
                    Email = seed.Email,
                    PhoneNumber = seed.PhoneNumber,
                    FullName = seed.FullName,
                    PasswordHash = PasswordHasher.Hash(seed.Password),
                    Country = seed.Country,
                    Currency = seed.Currency,
                    Language = seed.Language,
                    AuthorId = seed.AuthorId,
                };
                seed.Shelf.ForEach(id => user.Shelf[id] = DateTime.UtcNow);
                user.Purchases.UnionWith(seed.Purchases);
                this.Users.Add(user);
            }
            this.Ratings.AddRange(catalogue.Ratings.Select(x => new RatingRecord
            {
                UserId = FindUser(x.Email).Id,
                BookId = x.BookId,
                Rating = x.Rating,
                Review = x.Review,
                CreatedDate = x.CreatedDate,
            }));
        }

        public object Gate { get; } = new object();

        public List<ConfigEntry> AppConfig { get; }

        public Dictionary<string, Author> Authors { get; }

        /// <summary>
        /// Newest first, the order of every store list.
        /// </summary>
        public List<Book> Books { get; }

        public List<UserAccount> Users { get; } = new List<UserAccount>();

        public List<RatingRecord> Ratings { get; } = new List<RatingRecord>();

        public Dictionary<string, SessionRecord> Sessions { get; } = new Dictionary<string, SessionRecord>();

        public Dictionary<string, CheckoutRecord> Checkouts { get; } = new Dictionary<string, CheckoutRecord>();

        public Book FindBook(string id)
        {
            return Books.FirstOrDefault(x => x.Id == id);
        }

        public List<string> AuthorNames(Book book)
        {
            return book.AuthorIds.Select(x => Authors[x].FullName).ToList();
        }

        /// <summary>
        /// A user name is an email (any case) or a phone number.
        /// </summary>
        public UserAccount FindUser(string userName)
        {
            if (string.IsNullOrWhiteSpace(userName))
            {
                return null;
            }
            userName = userName.Trim();
            return Users.FirstOrDefault(x => string.Equals(x.Email, userName, StringComparison.OrdinalIgnoreCase) || x.PhoneNumber == userName);
        }

        public UserAccount FindUserById(string id)
        {
            return Users.FirstOrDefault(x => x.Id == id);
        }

        public int SalesCount(string bookId)
        {
            return Users.Count(x => x.Purchases.Contains(bookId));
        }

        public void RecordPurchase(UserAccount user, Book book)
        {
            user.Purchases.Add(book.Id);
            user.Shelf.TryAdd(book.Id, DateTime.UtcNow);
        }

        /// <summary>
        /// Removes the account with its shelf, progress, ratings and sessions (so its tokens stop
        /// working).
        /// </summary>
        public void DeleteUser(UserAccount user)
        {
            Users.Remove(user);
            Ratings.RemoveAll(x => x.UserId == user.Id);
            foreach (var session in Sessions.Values.Where(x => x.UserId == user.Id).ToList())
            {
                Sessions.Remove(session.Id);
            }
        }
    }
}
