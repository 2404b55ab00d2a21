/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using PelbeLor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        public LoadingPage()
        {
            // Builds the page's XAML-defined elements, so it must run before they are used.
            InitializeComponent();
        }
    }
}
