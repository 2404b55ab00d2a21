/*
 * Loads the meetings list page from compiled XAML and shrinks one checkbox label for Spanish on
 * non-tablet devices.
 */
using SafetyTraining.ViewModels;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeetingsListPage : ContentPage
    {
        public MeetingsListPage()
        {
            InitializeComponent();

            // Runs after InitializeComponent, which creates the checkbox it resizes.
            SetElementSize();
        }

        private void SetElementSize()
        {
            if (_Variables.IsSpanish() && !_Variables.IsTablet())
            {
                ChkShowSchedulednProgress.LabelFontSize = 17;
            }
        }

        #region Member Variables.

        /// <summary>
        /// Resolved before the constructor body runs, so SetElementSize can read it.
        /// </summary>
        private readonly IVariables _Variables = Locator.Current.GetService<IVariables>();

        #endregion
    }
}
