using Xamarin.Forms;

namespace SafetyInspection
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        /// <summary>
        /// Built once when the class is first used; the constructor stays public, so separate
        /// copies can still be created.
        /// </summary>
        public static DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();

        public DevicesStyleGeneral()
        {
            // Loads the compiled XAML resources into this dictionary; without it the dictionary
            // stays empty.
            InitializeComponent();
        }
    }
}
