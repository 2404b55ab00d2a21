using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        /// <summary>
        /// One dictionary built on first use of the type and shared by every caller, so its XAML
        /// loads once.
        /// </summary>
        public static DevicesStyleSmall SharedInstance { get; } = new DevicesStyleSmall();
    }
}
