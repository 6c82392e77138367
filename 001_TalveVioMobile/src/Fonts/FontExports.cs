using Xamarin.Forms;

// The font families the XAML and code name. The files are blank placeholders: the app's own
// fonts are not in the repository.
[assembly: ExportFont("Regular.ttf", Alias = "Regular")]
[assembly: ExportFont("Bold.ttf", Alias = "Bold")]
[assembly: ExportFont("Material.ttf", Alias = "Material")]
