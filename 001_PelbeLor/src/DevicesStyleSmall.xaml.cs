/*
 * Resource dictionary whose entries come from its XAML, offered as one shared static instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        /// <summary>
        /// Built once per type, so callers share one dictionary instead of loading the XAML again.
        /// </summary>
        public static DevicesStyleSmall SharedInstance { get; } = new DevicesStyleSmall();

        public DevicesStyleSmall()
        {
            InitializeComponent();
        }

        private void __InitComponentRuntime() {
			// Loads this type's XAML at run time and fills this dictionary with its resources.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::PelbeLor.DevicesStyleSmall));
		}
    }
}
