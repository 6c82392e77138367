using System;
using TalveVio.Mobile.ViewModels;
using TalveVio.Shared.Models;
using Xamarin.Forms;

namespace TalveVio.Mobile.Views.Templates
{
    class ShelfItemDataTemplateSelector: DataTemplateSelector
    {
        public DataTemplate AudioBookItemTemplate { get; set; }

        public DataTemplate EbookItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items must be ShelfItemViewModel; anything else throws on this cast.
            var resourceType = ((ShelfItemViewModel)item).Type;
            // Every resource type other than Book gets the audiobook layout.
            return resourceType != ResourceType.Book ? AudioBookItemTemplate : this.EbookItemTemplate;
        }
    }
}
