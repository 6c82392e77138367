// Stand-in for Rg.Plugins.Popup (not the real library): the app only imports the
// Rg.Plugins.Popup.Extensions namespace (no member is used), so it holds nothing public.
namespace Rg.Plugins.Popup.Extensions
{
    internal static class NamespaceAnchor
    {
    }
}
