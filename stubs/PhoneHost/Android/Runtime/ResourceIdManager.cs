// Stand-in for Xamarin.Android's Android.Runtime.ResourceIdManager, which the generated resource ids of 004 call.
namespace Android.Runtime { public static class ResourceIdManager { public static void UpdateIdValues() { } } }
