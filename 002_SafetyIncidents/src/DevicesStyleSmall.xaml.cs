/*
 * Loads a XAML-compiled dictionary of style resources and exposes one shared instance, created
 * when the class is first used.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DevicesStyleSmall : ResourceDictionary
	{
		public static DevicesStyleSmall SharedInstance { get; } = new DevicesStyleSmall();

		public DevicesStyleSmall()
		{
			// Fills this dictionary from its XAML; without this call it stays empty.
			InitializeComponent();
		}
	}
}
