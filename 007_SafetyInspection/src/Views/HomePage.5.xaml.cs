using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Layout and handlers come from HomePage.xaml, compiled at build time.
        /// </summary>
        public HomePage()
        {
            // Must run first; named XAML elements are null until it does.
            InitializeComponent();
        }
    }
}
