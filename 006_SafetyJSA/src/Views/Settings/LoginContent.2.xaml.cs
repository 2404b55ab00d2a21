using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginContent 
    {
    }
}
