using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public class ViewRecommendation : ContentPage
    {
    }
}
