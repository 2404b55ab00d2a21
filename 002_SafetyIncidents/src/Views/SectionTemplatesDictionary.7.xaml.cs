using SafetyIncidents.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionTemplatesDictionary : ResourceDictionary
    {
        public SectionTemplatesDictionary()
        {
            // Loads the XAML templates; without it the dictionary stays empty and key lookups
            // fail.
            this.InitializeComponent();
        }
    }
}
