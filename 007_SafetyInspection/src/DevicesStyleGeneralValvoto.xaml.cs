namespace SafetyInspection
{
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : Xamarin.Forms.ResourceDictionary
    {

        public DevicesStyleGeneralValvoto()
        {

            // Loads the styles declared in the paired XAML; compiled ahead of time by
            // XamlCompilation.
            InitializeComponent();
        }
    }
}
