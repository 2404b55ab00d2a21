using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio.Services.Training {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppResources : ResourceDictionary {

        /// <summary>
        /// XAML is compiled at build time; resources exist only after InitializeComponent.
        /// </summary>
        public AppResources() {
            InitializeComponent();
        }
    }
}
