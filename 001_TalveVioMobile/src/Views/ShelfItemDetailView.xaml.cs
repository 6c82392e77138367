/*
 * Sets up a detail page whose author and category lists get their item templates in code once the
 * XAML has loaded.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShelfItemDetailView : ContentPage
    {
        public ShelfItemDetailView()
        {
            ControlTemplate = new ControlTemplate(LoadDataTemplate);
            InitializeComponent();
            // This has to come after InitializeComponent, which creates authorsLayout and
            // categoriesLayout from the XAML.
            BindableLayout.SetItemTemplate(authorsLayout, CreateAuthorItemTemplate());
            BindableLayout.SetItemTemplate(categoriesLayout, new DataTemplate(CreateCategoryView));
        }
    }
}
