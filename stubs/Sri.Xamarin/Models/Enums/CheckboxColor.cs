// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): colour schemes of a checkbox.
namespace Sri.Xamarin.Models.Enums
{
    public enum CheckboxColor
    {
        Default, Primary, Secondary, Tertiary, Alternative, Standard, Brand, Black, Blue, BlueGreen, BlueWhite,
        Green, Red, Orange, OrangeRed, Teal, Yellow, YellowWhite, Error, Toolbox, Location180, ObdaRix,
        ValvoToEHS, ValvoToOrange, valvoToEHS
    }
}
