// Stand-in for Xamarin.CommunityToolkit (not the real library): the app only imports the
// Xamarin.CommunityToolkit.UI.Views namespace (no member is used), so it holds nothing public.
namespace Xamarin.CommunityToolkit.UI.Views
{
    internal static class NamespaceAnchor
    {
    }
}
