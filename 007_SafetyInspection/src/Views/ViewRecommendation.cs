/*
 * Displays a recommendation passed as the route's rec query value. The setter URL-decodes it
 * before showing it, so "a%20b" appears as "a b".
 */
using System.Web;
using Xamarin.Forms;

namespace SafetyInspection.Views
{
    /// <summary>
    /// The recommendation of a checklist item (route ViewRecommendation?rec=...).
    /// </summary>
    [QueryProperty(nameof(Recommendation), "rec")]
    public class ViewRecommendation : ContentPage
    {
        private readonly Label _Text = new Label { TextColor = Color.Black };

        public ViewRecommendation()
        {
            Content = new ScrollView { Content = new StackLayout { Padding = 10, Children = { _Text } } };
        }

        public string Recommendation
        {
            set => _Text.Text = HttpUtility.UrlDecode(value);
        }
    }
}
