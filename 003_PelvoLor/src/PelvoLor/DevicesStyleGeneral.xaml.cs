/*
 * Resource dictionary of styles loaded from its compiled XAML, with one shared static instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        /// <summary>
        /// Created once at type initialization, so each read returns the same dictionary object.
        /// </summary>
        public static DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();
        public DevicesStyleGeneral()
        {
            InitializeComponent();
        }
    }
}
