/*
 * Code-behind for a compiled-XAML StackLayout whose constructor only loads its markup-defined
 * content.
 */
using TalveVio.Mobile.Converters;
using TalveVio.Mobile.Core.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace TalveVio.Mobile.Views
{
		[XamlCompilation(XamlCompilationOptions.Compile)]
		public partial class RateBookView : Xamarin.Forms.StackLayout
		{
				public RateBookView()
				{
						// Builds the XAML children; named elements stay null before this call.
						InitializeComponent();
				}
		}
}
