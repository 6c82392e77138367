/*
 * Chooses the template for store entries: each item gets a new template whose factory builds a
 * HomePageItemTemplate bound to that item.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.ViewModels;
using Xamarin.Forms;

namespace TalveVio.Mobile.Views.Templates
{
    class StoreItemDataTemplateSelector : DataTemplateSelector
    {
        class BookStoreItemDataTemplate : DataTemplate
        {
            BookStoreItemViewModel item;

            /// <summary>
            /// The factory lambda captures this item, so every view the template creates gets that
            /// same item as its BindingContext.
            /// </summary>
            public BookStoreItemDataTemplate(BookStoreItemViewModel item) : base(() => CreateDataTemplate(item))
            {
            }

            private static object CreateDataTemplate(BookStoreItemViewModel item)
            {
                return new HomePageItemTemplate
                {
                    BindingContext = item, 
                };
            }
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return new BookStoreItemDataTemplate((BookStoreItemViewModel)item);
        }
    }
}
