using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralSRUnified : ResourceDictionary
    {
        /// <summary>
        /// Created once when the type is first used; every caller shares this same dictionary.
        /// </summary>
        public static DevicesStyleGeneralSRUnified SharedInstance { get; } = new DevicesStyleGeneralSRUnified();
    }
}
