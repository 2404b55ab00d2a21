/*
 * Holds a XAML-compiled resource dictionary, exposed through one shared static instance.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyJSA.Converters;

namespace BrilaRio.Services.Jsa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppResources : ResourceDictionary
    {
        #region ==================== Singleton ====================
        /// <summary>
        /// Built once in the static initializer; the public constructor still allows separate
        /// instances.
        /// </summary>
        public static AppResources SharedInstance { get; } = new AppResources();
        #endregion ==================== Singleton ====================

        public AppResources()
        {
            // Loads the resources declared in the paired XAML; without it the dictionary stays
            // empty.
            InitializeComponent();
        }
    }
}
