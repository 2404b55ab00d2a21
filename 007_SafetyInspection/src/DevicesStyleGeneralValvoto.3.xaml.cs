using Xamarin.Forms.Xaml;

namespace SafetyInspection {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("DevicesStyleGeneralValvoto.xaml")]
    public partial class DevicesStyleGeneralValvoto : Xamarin.Forms.ResourceDictionary {

        /// <summary>
        /// One instance built at type initialization; every caller shares the same dictionary and
        /// its styles.
        /// </summary>
        public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();
    }
}
