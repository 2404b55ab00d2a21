// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): how a control shows its header text
// (None, Never and Hidden show none; the others show it above the control).
namespace Sri.Xamarin.Models.Enums
{
    public enum HeaderDisplayOption
    {
        Always, None, Never, Hidden, Placeholder, Floating, FromParent, BlackTextOnDarkSurface, Persistent, Top,
        HeaderOnly, ContainerArea, AboveItem
    }
}
