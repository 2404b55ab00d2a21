/*
 * A Xamarin.Forms page whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectOfflineJSAsPage : ContentPage
    {
        public SelectOfflineJSAsPage()
        {
            // Must run before any element named in the XAML is accessed.
            InitializeComponent();
        }
    }
}
