using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DevicesStyleGeneralValvoto : ResourceDictionary {
		/// <summary>
		/// Built once, on first use of this type, then shared by every page.
		/// </summary>
		public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();

        /// <summary>
        /// Code-behind for a XAML resource dictionary; it holds only styles declared in markup.
        /// </summary>
        public DevicesStyleGeneralValvoto()
        {
            // Loads the compiled XAML; without this call the dictionary stays empty.
            InitializeComponent();
        }
	}
}
