using Xamarin.Forms;

namespace PelbeLor
{
	public partial class DevicesStyleGeneralValvoto : ResourceDictionary
	{
		/// <summary>
		/// Created once when the type is first used; every screen shares it.
		/// </summary>
		public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();

		public DevicesStyleGeneralValvoto()
		{
			// Loads the styles from the paired XAML.
			InitializeComponent();
		}
	}
}
