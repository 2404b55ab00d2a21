using Xamarin.Forms.Xaml;
using Xamarin.Forms;

[assembly:global::Xamarin.Forms.Xaml.XamlResourceIdAttribute("SafetyIncidents.Views.SectionTemplatesDictionary.xaml", "Views/SectionTemplatesDictionary.xaml", typeof(global::SafetyIncidents.Views.SectionTemplatesDictionary))]

namespace SafetyIncidents.Views {
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/SectionTemplatesDictionary.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SectionTemplatesDictionary : global::Xamarin.Forms.ResourceDictionary {
    }
}
