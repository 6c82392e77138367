// Stand-in for Xam.Plugin.WebView (not the real library): what FormsWebView.Source names.
namespace Xam.Plugin.WebView.Abstractions.Enumerations
{
    public enum WebViewContentType
    {
        Internet,
        LocalFile,
        StringData
    }
}
