// Stand-in for Xamarin.CommunityToolkit (not the real library): the app only imports the
// Xamarin.CommunityToolkit.Extensions namespace (no member is used), so it holds nothing public.
namespace Xamarin.CommunityToolkit.Extensions
{
    internal static class NamespaceAnchor
    {
    }
}
