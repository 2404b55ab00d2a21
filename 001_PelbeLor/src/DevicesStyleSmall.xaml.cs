using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        /// <summary>
        /// Partial class; the XAML half supplies the style resources.
        /// </summary>
        public DevicesStyleSmall()
        {
            // Loads the compiled XAML resources; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
