using Xamarin.Forms.Xaml;

namespace PelbeLor {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : Xamarin.Forms.ResourceDictionary {
        /// <summary>
        /// Entries stay empty until InitializeComponent loads the compiled XAML.
        /// </summary>
        public DevicesStyleGeneralValvoto() {
            InitializeComponent();
        }
    }
}
