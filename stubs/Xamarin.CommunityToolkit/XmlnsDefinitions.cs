// Stand-in for Xamarin.CommunityToolkit (not the real library): the toolkit's XAML namespace; the
// app's XAML reaches only the converters through it.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]
