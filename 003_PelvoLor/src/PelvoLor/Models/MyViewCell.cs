/*
 * A list cell showing one padded horizontal row with a centred label. The label's text is read
 * once, not bound, so a language change leaves it as it was.
 */
using Xamarin.Forms;

namespace PelvoLor.Models
{
    public class MyViewCell : ViewCell
    {
        public MyViewCell()
        {
            StackLayout sl = new StackLayout
            {
                Padding = new Thickness(20, 5, 5, 5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label {Text = Resources.AppResources.LabelFlower, VerticalOptions = LayoutOptions.Center}
                }
            };
            View = sl;
        }
    }
}
