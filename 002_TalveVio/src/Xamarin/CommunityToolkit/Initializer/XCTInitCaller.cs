// Auto-generated from Xamarin.CommunityToolkit.targets

using System.Runtime.CompilerServices;

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        /// <summary>
        /// Only forwards to XCT.Init, taking no arguments and returning nothing.
        /// </summary>
        public void CallInit()
        {
            Xamarin.CommunityToolkit.Helpers.XCT.Init();
        }
    }
}
