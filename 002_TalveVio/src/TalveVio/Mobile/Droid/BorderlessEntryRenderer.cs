/*
 * Draws the custom BorderlessEntry control as a native Android text field with centred text, zero
 * padding and no background drawable, registered through ExportRenderer so every BorderlessEntry
 * uses it.
 */
using Android.Content;
using Android.Widget;
using TalveVio.Mobile.Controls;
using TalveVio.Mobile.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Entry = Xamarin.Forms.Entry;
using Picker = Xamarin.Forms.Picker;

[assembly: ExportRenderer(typeof(BorderlessEntry), typeof(BorderlessEntryRenderer))]

namespace TalveVio.Mobile.Droid
{
    public class BorderlessEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// The parameterless constructor hands the base the application context, not an activity
        /// context.
        /// </summary>
        public BorderlessEntryRenderer() : base(Android.App.Application.Context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Control is the native view the base creates; it can be null, so the styling is
            // skipped then.
            if (Control != null)
            {
                Control.Gravity = Android.Views.GravityFlags.Center;
                Control.SetPadding(0, 0, 0, 0);
                // Dropping the native field's default background also removes the underline drawn
                // as part of it.
                Control.Background = null;
            }
        }
    }
}
