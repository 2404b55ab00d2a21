using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        /// <summary>
        /// Loads the compiled XAML definitions so merged dictionaries see populated styles.
        /// </summary>
        public DevicesStyleGeneral()
        {
            InitializeComponent();
        }
    }
}
