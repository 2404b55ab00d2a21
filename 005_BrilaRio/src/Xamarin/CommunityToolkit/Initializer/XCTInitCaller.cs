/*
 * Holds a single call to the community toolkit's XCT.Init.
 */
namespace Xamarin.CommunityToolkit.Initializer {
    internal sealed class XCTInitCaller {
        public void CallInit() {
            Xamarin.CommunityToolkit.Helpers.XCT.Init();
        }
    }
}
