using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoLor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[XamlFilePath("DevicesStyleGeneralValvoto.xaml")]
	public partial class DevicesStyleGeneralValvoto : ResourceDictionary
	{
		/// <summary>
		/// Created once on first use of the type; every screen shares this same dictionary
		/// instance.
		/// </summary>
		public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();

		private void __InitComponentRuntime()
		{
			// Parses the markup at runtime, filling this dictionary with the resources declared
			// there.
			this.LoadFromXaml(typeof(DevicesStyleGeneralValvoto));
		}
	}
}
