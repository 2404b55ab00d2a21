using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public class SearchPage : ContentPage
    {
    }
}
