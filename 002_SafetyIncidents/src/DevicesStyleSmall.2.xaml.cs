using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DevicesStyleSmall : ResourceDictionary 
	{
		/// <summary>
		/// One instance is built when the class is first used and shared by every caller.
		/// </summary>
		public static DevicesStyleSmall SharedInstance { get; } = new DevicesStyleSmall();
	}
}
