/*
 * Builds the store search page: applies a control template, loads the XAML layout, then gives the
 * books list its item template.
 */
using TalveVio.Mobile.ViewModels.Store;
using MediaManager;
using Prism.Events;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using TalveVio.Mobile.Models;
using Prism;
using Prism.Common;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Store
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchView : ContentPage
    {
        public SearchView()
        {
            ControlTemplate = CreatePageContentTemplate();
            InitializeComponent();
            // booksList is assigned by InitializeComponent, so its template must be set after that
            // call.
            booksList.ItemTemplate = CreateBookItemTemplate();
        }
    }
}
