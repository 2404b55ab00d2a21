// Stand-in for the Xamarin.CommunityToolkit package (not served here): the toolkit's XAML namespace.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
