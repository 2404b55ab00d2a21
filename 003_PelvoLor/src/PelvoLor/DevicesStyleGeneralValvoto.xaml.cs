using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        /// <summary>
        /// Code-behind for a XAML-defined ResourceDictionary; styles come from the markup.
        /// </summary>
        public DevicesStyleGeneralValvoto()
        {
            // Loads the markup's resources; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
