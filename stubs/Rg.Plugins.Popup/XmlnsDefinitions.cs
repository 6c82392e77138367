// Stand-in for Rg.Plugins.Popup (not the real library): the XAML namespace the app's popups use.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Pages")]
