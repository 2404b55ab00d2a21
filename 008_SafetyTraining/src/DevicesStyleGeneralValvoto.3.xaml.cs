using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        /// <summary>
        /// Created once on first type access; every screen shares this instance, so edits affect
        /// all screens.
        /// </summary>
        public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();
    }
}
