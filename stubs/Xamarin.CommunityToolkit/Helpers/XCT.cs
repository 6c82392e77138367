// Stand-in for Xamarin.CommunityToolkit.Helpers.XCT (not the real library): the toolkit needs no
// set-up here, so Init does nothing.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
