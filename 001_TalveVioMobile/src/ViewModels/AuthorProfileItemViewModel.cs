/*
 * Copies an AuthorProfile into display properties. Each of the author's books becomes a store item
 * priced in the currency kept in local settings.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using System.Collections.Generic;
using System.Linq;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// An author for display, with the author's books as store items priced in the user's currency.
    /// </summary>
    public class AuthorProfileItemViewModel : BindableViewModel
    {
        public AuthorProfileItemViewModel(AuthorProfile authorProfile)
        {
            Id = authorProfile.Id;
            // Joined with a space and trimmed, so a missing part leaves no stray space. For
            // example, FirstName "Ann" with a null LastName gives "Ann".
            ProfileName = (authorProfile.FirstName + " " + authorProfile.LastName).Trim();
            ThumbnailPicUrl = authorProfile.ProfilePictureUrl;
            Biography = authorProfile.Biography;
            // A new SettingService is read on every construction. A missing or non-string
            // "currency" value falls back to USD.
            var currency = new SettingService()["currency"] as string ?? "USD";
            // A null book list gives an empty list, never null.
            BooksByAuthor = (authorProfile.BooksByAuthor ?? Enumerable.Empty<BookInfo>()).Select(x => new BookStoreItemViewModel(x, currency)).ToList();
        }

        public string Biography { get; }

        public IList<BookStoreItemViewModel> BooksByAuthor { get; }

        public string Id { get; }

        public string ProfileName { get; }

        public string ThumbnailPicUrl { get; }
    }
}
