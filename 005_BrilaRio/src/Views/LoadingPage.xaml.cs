/*
 * Xamarin.Forms page whose layout comes from build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio.Views {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage {

        public LoadingPage() {
            // Builds the XAML-declared elements; without it the page renders empty.
            this.InitializeComponent();
        }
    }
}
