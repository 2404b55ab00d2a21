using Newtonsoft.Json;
using SafetyInspection.ReportModels;
using SafetyInspection.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
        /// <summary>
        /// Parses this page's XAML at runtime instead of using the compiled InitializeComponent
        /// path.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Builds the controls declared in HomePage's XAML and attaches them to this instance.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::SafetyInspection.Views.HomePage));
        }
    }
}
