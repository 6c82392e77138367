// Stand-in for Xamarin.Forms.Platform.Android.EntryRenderer (not the real library): it gives an
// entry its native view and tells subclasses when the element changes.
using Android.Content;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class EntryRenderer
    {
        public EntryRenderer(Context context)
        {
        }

        public EditText Control { get; private set; }

        public Entry Element { get; private set; }

        public void SetElement(Entry element)
        {
            var old = Element;
            Element = element;
            Control ??= new EditText();
            OnElementChanged(new ElementChangedEventArgs<Entry>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
        }
    }
}
