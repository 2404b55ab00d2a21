using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        /// <summary>
        /// One instance built at type initialization, merged by App on small screens.
        /// </summary>
        public static DevicesStyleSmall SharedInstance { get; } = new DevicesStyleSmall();
        /// <summary>
        /// Loads the XAML-defined styles into this dictionary; XAML is compiled at build time.
        /// </summary>
        public DevicesStyleSmall()
        {
            InitializeComponent();
        }
    }
}
