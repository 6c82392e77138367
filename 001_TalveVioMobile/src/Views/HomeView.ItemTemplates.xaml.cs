/*
 * Supplies HomeView's list row templates as read-only fields; each DataTemplate factory builds a
 * fresh ViewCell wrapping a new view whenever a cell is created, so cells never share a view
 * instance.
 */
using TalveVio.Mobile.Views.Templates;
using Xamarin.Forms;

namespace TalveVio.Mobile.Views
{
    public partial class HomeView : ContentPage {
        private readonly DataTemplate newArrivalsItemTemplate = new DataTemplate(() => new ViewCell {
            View = new HomePageItemTemplate()
        });

        private readonly DataTemplate freeBooksItemTemplate = new DataTemplate(() => new ViewCell {
            View = new HomePageItemTemplate()
        });

        /// <summary>
        /// Unlike the other three templates, author rows use the profile thumbnail view rather than
        /// HomePageItemTemplate.
        /// </summary>
        private readonly DataTemplate authorItemTemplate = new DataTemplate(() => new ViewCell {
            View = new AuthorProfileThumbnailTemplate()
        });

        private readonly DataTemplate kidsBooksItemTemplate = new DataTemplate(() => new ViewCell {
            View = new HomePageItemTemplate()
        });
    }
}
