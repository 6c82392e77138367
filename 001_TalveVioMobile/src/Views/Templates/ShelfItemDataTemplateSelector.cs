/*
 * Chooses the shelf row layout from each item's book type, returning whichever ebook or audiobook
 * template has been assigned to the selector.
 */
using System;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.Models;
using Xamarin.Forms;

namespace TalveVio.Mobile.Views.Templates
{
    class ShelfItemDataTemplateSelector: DataTemplateSelector
    {
        public DataTemplate AudioBookItemTemplate { get; set; }

        public DataTemplate EbookItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items must be ShelfItemViewModel instances, or this cast throws
            // InvalidCastException.
            var resourceType = ((ShelfItemViewModel)item).Type;
            // Every type other than Ebook gets the audiobook layout.
            return resourceType != BookType.Ebook ? AudioBookItemTemplate : this.EbookItemTemplate;
        }
    }
}
