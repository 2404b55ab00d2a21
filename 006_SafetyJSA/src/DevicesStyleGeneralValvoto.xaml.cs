using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DevicesStyleGeneralValvoto : ResourceDictionary {
	}
}
