using PelbeLor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditFormPage : ContentPage
	{
		public EditFormPage()
		{
            // Also creates the EditFormViewModel, which the XAML sets as BindingContext.
            InitializeComponent();
		}
	}
}
