using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        /// <summary>
        /// Loads the XAML-defined styles; construct before merging into application resources.
        /// </summary>
        public DevicesStyleSmall()
        {
            // Without this call the dictionary stays empty and no styles apply.
            InitializeComponent();
        }
    }
}
