/*
 * Exposes the XCT.Init call through the instance method CallInit.
 */
using Xamarin.CommunityToolkit.Helpers;

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit() =>
            XCT.Init();
    }
}
