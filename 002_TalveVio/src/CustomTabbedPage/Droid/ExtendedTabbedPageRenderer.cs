/*
 * Replaces the Android renderer for every Xamarin.Forms TabbedPage in the app through the
 * assembly-level ExportRenderer registration, and so far only passes its context to the AppCompat
 * base renderer.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Shape;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(TabbedPage), typeof(CustomTabbedPage.Droid.ExtendedTabbedPageRenderer))]

namespace CustomTabbedPage.Droid
{
    /// <summary>
    /// Preserve with AllMembers keeps every member through linking.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedTabbedPageRenderer : TabbedPageRenderer
    {
        BottomNavigationView bottomNavigationView;

        public ExtendedTabbedPageRenderer(Context context) : base(context)
        {
        }
    }
}
