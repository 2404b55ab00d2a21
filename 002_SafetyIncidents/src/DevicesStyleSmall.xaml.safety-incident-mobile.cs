using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SafetyIncidents
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DevicesStyleSmall : ResourceDictionary
	{
		/// <summary>
		/// Partial class pairs with XAML; styles are defined in markup, not here.
		/// </summary>
		public DevicesStyleSmall()
		{
			// Loads the compiled XAML; without it the dictionary stays empty.
			InitializeComponent();
		}
	}
}
