#pragma warning disable 1591

namespace SafetyIncidents.Views {
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/SectionTemplatesDictionary.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SectionTemplatesDictionary : global::Xamarin.Forms.ResourceDictionary {
    }
}

#pragma warning restore 1591
