// Stand-in for Syncfusion.SfTreeView.XForms (not the real library). The app imports the namespace
// Syncfusion.SfTreeView.XForms without using anything from it; this internal type only makes the
// namespace exist.
namespace Syncfusion.SfTreeView.XForms
{
    internal static class NamespaceMarker
    {
    }
}
