using SafetyTraining.Helpers.Colors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio.Services.Training
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppResources : ResourceDictionary
    {
        /// <summary>
        /// One shared dictionary built once at type load, so XAML parsing is not repeated on each
        /// use.
        /// </summary>
        public static AppResources SharedInstance { get; } = new AppResources();
        public AppResources()
        {
            InitializeComponent();
        }
    }
}
