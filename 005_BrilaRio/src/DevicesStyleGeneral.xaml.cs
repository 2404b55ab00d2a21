using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DevicesStyleGeneral : ResourceDictionary
    {
        /// <summary>
        /// Parameterless so XAML merging and markup loading can construct it.
        /// </summary>
        public DevicesStyleGeneral()
        {
            // Loads the compiled XAML resources; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
