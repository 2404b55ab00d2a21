using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class SectionTemplatesDictionary : ResourceDictionary
    {
        /// <summary>
        /// InitializeComponent loads the XAML templates; without it the dictionary stays empty.
        /// </summary>
        public SectionTemplatesDictionary () => InitializeComponent ();
    }
}
