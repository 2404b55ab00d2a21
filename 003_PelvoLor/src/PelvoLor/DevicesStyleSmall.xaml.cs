using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        /// <summary>
        /// Loads the XAML-defined styles into this dictionary; XAML is compiled at build time.
        /// </summary>
        public DevicesStyleSmall()
        {
            InitializeComponent();
        }
    }
}
