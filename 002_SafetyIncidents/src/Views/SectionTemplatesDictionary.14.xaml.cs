namespace SafetyIncidents.Views
{
	using System.Xml.Serialization;
	using Xamarin.Forms.Xaml;
	using Xamarin.Forms;


	[XamlFilePath("Views/SectionTemplatesDictionary.xaml")]
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class SectionTemplatesDictionary : Xamarin.Forms.ResourceDictionary
	{
	}
}
