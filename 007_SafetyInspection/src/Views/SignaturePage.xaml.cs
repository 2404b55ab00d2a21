/*
 * Code-behind for a Xamarin.Forms page that hides its navigation bar and builds its XAML-defined
 * content when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SafetyInspection.Helpers;
using SafetyInspection.Models;
using SafetyInspection.ViewModels;
using System.Runtime.CompilerServices;

using System.Resources;
using Xamarin.Essentials;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePage : ContentPage
    {
        public SignaturePage()
        {
            // The attached property is read only when this page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }

}
