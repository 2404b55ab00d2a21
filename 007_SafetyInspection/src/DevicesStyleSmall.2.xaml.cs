using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        // SharedInstance
        public static DevicesStyleSmall SharedInstance { get; } = new DevicesStyleSmall();
    }
}
