/*
 * Code-behind for the About page; its constructor only loads the XAML.
 */
using Xamarin.Forms;
using BrilaRio.ViewModels;

namespace BrilaRio.Views
{
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }
    }
}
