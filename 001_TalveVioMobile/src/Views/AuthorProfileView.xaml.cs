/*
 * Code-behind for a compiled XAML page that, after loading its markup, gives two collection
 * controls their item templates: one for book covers, one for sales reports.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sharpnado.Tabs;
using Syncfusion.ListView.XForms;

namespace TalveVio.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AuthorProfileView : ContentPage
    {
        public AuthorProfileView()
        {
            // Must run first: it creates booksCollection and salesCollection from the XAML, so the
            // template assignments below depend on it.
            InitializeComponent();
            booksCollection.ItemTemplate = CreateBookCoverTemplate();
            // The factory builds a fresh SalesReportTemplate each time the control creates an item
            // view.
            salesCollection.ItemTemplate = new DataTemplate(() => new SalesReportTemplate().LoadDataTemplate());
        }
    }
}
