/*
 * Holds XAML-defined resources in a compiled resource dictionary, with one static instance that
 * callers can share.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        #region Public Properties

        /// <summary>
        /// Built once during type initialization; calling the constructor directly still creates a
        /// separate dictionary.
        /// </summary>
        public static DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();

        #endregion

        public DevicesStyleGeneral()
        {
            // Loads the resources declared in XAML; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
