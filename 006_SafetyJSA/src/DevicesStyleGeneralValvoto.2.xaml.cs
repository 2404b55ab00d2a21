using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DevicesStyleGeneralValvoto : ResourceDictionary
	{
		/// <summary>
		/// Built once, on first use of this type, then shared by every page.
		/// </summary>
		public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();

		public DevicesStyleGeneralValvoto() => InitializeComponent();
	}
}
