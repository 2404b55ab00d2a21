using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        /// <summary>
        /// Created once when the class is first used; screens merge this copy instead of reloading
        /// the XAML.
        /// </summary>
        static public DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();
        public DevicesStyleGeneral()
        {
            // Loads the XAML styles into this dictionary; without it the dictionary stays empty.
            this.InitializeComponent();
        }
    }
}
