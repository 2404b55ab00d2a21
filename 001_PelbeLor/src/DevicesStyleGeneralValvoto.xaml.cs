/*
 * Resource dictionary compiled from XAML at build time, offering one static shared instance,
 * though the public constructor still allows separate copies.
 */
using Xamarin.Forms.Xaml;

namespace PelbeLor {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : Xamarin.Forms.ResourceDictionary {
        public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();

        public DevicesStyleGeneralValvoto() {
            // Loads the resources declared in the XAML; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
