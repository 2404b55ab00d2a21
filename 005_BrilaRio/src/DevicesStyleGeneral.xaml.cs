/*
 * Resource dictionary whose compiled XAML loads on construction, with one static instance for
 * reuse.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DevicesStyleGeneral : ResourceDictionary
    {
        /// <summary>
        /// Created once when the type initializes, though the public constructor still allows
        /// separate instances.
        /// </summary>
        public static DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();

        public DevicesStyleGeneral()
        {
            InitializeComponent();
        }
    }
}
