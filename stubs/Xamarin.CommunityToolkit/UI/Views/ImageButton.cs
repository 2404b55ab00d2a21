// Stand-in for Xamarin.CommunityToolkit (not served here): the toolkit's image button; here the
// core Xamarin.Forms ImageButton.
namespace Xamarin.CommunityToolkit.UI.Views
{
    public class ImageButton : Xamarin.Forms.ImageButton
    {
    }
}
