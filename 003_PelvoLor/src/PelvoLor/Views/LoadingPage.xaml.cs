using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        /// <summary>
        /// The LoadingViewModel set in XAML decides on Appearing whether to go to login or load
        /// the menu.
        /// </summary>
        public LoadingPage()
        {
            InitializeComponent();
        }
    }
}
