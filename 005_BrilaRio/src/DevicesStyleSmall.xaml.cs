using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        #region Singleton

        /// <summary>
        /// One shared dictionary is built once by the static initializer, so every consumer reads
        /// the same resource instances.
        /// </summary>
        public static DevicesStyleSmall SharedInstance { get; } = new DevicesStyleSmall();  //thread safe without using locks or explicit memory barriers

        #endregion

        /// <summary>
        /// Loads the XAML-defined styles; construct before merging into application resources.
        /// </summary>
        public DevicesStyleSmall()
        {
            // Without this call the dictionary stays empty and no styles apply.
            InitializeComponent();
        }
    }
}
