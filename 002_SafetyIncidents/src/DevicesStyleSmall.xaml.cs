using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[XamlFilePath("DevicesStyleSmall.xaml")]
	public partial class DevicesStyleSmall : ResourceDictionary
	{
		public DevicesStyleSmall()
		{
			// Loads the XAML entries; each StaticResource key must appear above its first use.
			InitializeComponent();
		}
	}
}
