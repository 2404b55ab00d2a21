/*
 * Code-behind for the registration page. The constructor only builds the XAML-defined layout,
 * which is compiled at build time.
 */
using PelvoLor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPage
    {
        public RegistrationPage()
        {
            InitializeComponent();
        }
    }
}
