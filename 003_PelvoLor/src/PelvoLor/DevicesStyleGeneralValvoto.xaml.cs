/*
 * Provides a XAML-defined resource dictionary, with one shared instance built when the class is
 * first used so callers can reuse it instead of constructing copies.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();

        public DevicesStyleGeneralValvoto()
        {
            InitializeComponent();
        }

        private void __InitComponentRuntime()
        {
            // Fills this dictionary at runtime from the XAML markup associated with this type.
            this.LoadFromXaml(typeof(DevicesStyleGeneralValvoto));
        }
    }
}
