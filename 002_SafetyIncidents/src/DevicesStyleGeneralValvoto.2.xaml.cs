using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        #region Constructor
        /// <summary>
        /// Code-behind for a XAML resource dictionary of shared styles, colours and a hex-to-colour
        /// converter.
        /// </summary>
        public DevicesStyleGeneralValvoto()
        {
            // Loads the compiled XAML; styles referenced by key are missing until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
