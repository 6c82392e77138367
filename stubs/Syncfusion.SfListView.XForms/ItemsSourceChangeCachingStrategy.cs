// Stand-in for Syncfusion.SfListView.XForms (not the real library): what happens to item views when ItemsSource changes.
namespace Syncfusion.ListView.XForms
{
    public enum ItemsSourceChangeCachingStrategy
    {
        RecycleItems
    }
}
