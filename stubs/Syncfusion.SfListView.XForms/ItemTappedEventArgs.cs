// Stand-in for Syncfusion.SfListView.XForms (not the real library): what SfListView.ItemTapped
// and, by default, SfListView.TapCommand get on a tap. Note the name is also a Xamarin.Forms type.
using System;

namespace Syncfusion.ListView.XForms
{
    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object itemData)
        {
            this.ItemData = itemData;
        }

        /// <summary>
        /// The tapped item from ItemsSource.
        /// </summary>
        public object ItemData { get; }
    }
}
