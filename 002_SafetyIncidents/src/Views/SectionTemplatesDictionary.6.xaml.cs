using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SafetyIncidents.Views
{
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/SectionTemplatesDictionary.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SectionTemplatesDictionary : global::Xamarin.Forms.ResourceDictionary { }
}
