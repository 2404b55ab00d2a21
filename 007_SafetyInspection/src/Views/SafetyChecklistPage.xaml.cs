/*
 * Sets up the checklist page with a visible white-and-gray Shell bar, binds a view model built
 * from the optional model, and adjusts the finish button's bottom margin on iOS.
 */
using SafetyInspection.ViewModels;
using SafetyReports.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SafetyChecklistPage : ContentPage
    {
        public SafetyChecklistPage(CalendlyViewModel model = null)
        {
            InitializeComponent();
            Shell.SetNavBarIsVisible(this, true);
            Shell.SetBackgroundColor(this, Color.White);
            Shell.SetForegroundColor(this, Color.Gray);
            // The optional model, null when omitted, is passed to the view model unchanged.
            BindingContext = new SafetyChecklistViewModel(model);

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // The idiom's string form is compared, so only "Phone" gets -10; tablets and any
                // other idiom get +10.
                if (DeviceInfo.Idiom.ToString() == "Phone")
                {
                    BtnFinish.Margin = new Thickness(0, 0, 0, -10);
                }
                else
                {
                    BtnFinish.Margin = new Thickness(0, 0, 0, +10);
                }
            }
        }
    }
}
