/*
 * Code-behind page that only loads its XAML layout, compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace PelbeLor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditFollowupQuestionPage : Xamarin.Forms.ContentPage
	{
		public EditFollowupQuestionPage()
		{
			// Builds the controls declared in XAML.
			InitializeComponent();
		}
	}
}
