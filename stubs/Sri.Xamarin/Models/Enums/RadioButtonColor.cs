// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): colour schemes of a radio button.
namespace Sri.Xamarin.Models.Enums
{
    public enum RadioButtonColor
    {
        Primary, Blue, BlueGreen, DarkGray, Gray, Green, Orange, Red, Error, ObdaRix, ValvoToEHS, ValvoToOrange
    }
}
