using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        /// <summary>
        /// Created once when the class is first used; screens share this dictionary instead of
        /// reloading styles.
        /// </summary>
        public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();
    }
}
