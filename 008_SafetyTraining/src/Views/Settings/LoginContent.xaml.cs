/*
 * Code-behind for a Xamarin.Forms content view whose layout is defined in compiled XAML.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginContent : ContentView
    {
        public LoginContent()
        {
            // Builds the elements declared in the XAML, so this must run before they are used.
            InitializeComponent();
        }
    }
}
