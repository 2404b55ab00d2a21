using Sri.Xamarin.Tools;
using PelbeLor.Interfaces;
using PelbeLor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Splat;

namespace PelbeLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditQuestionPage : ContentPage
    {
        /// <summary>
        /// Resolved once when the page is constructed, so a language changed later only applies if
        /// SetImage is called again.
        /// </summary>
        private readonly IVariables _Variables = Locator.Current.GetService<IVariables>();
        public EditQuestionPage()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates PrevButton and NextButton; called
            // earlier, the assignments below would hit null fields.
            SetImage();
        }

        public void SetImage()
        {
            if (_Variables.IsEnglish())
            {
                PrevButton.Source = "PreviousArrow.png";
                NextButton.Source = "NextArrow.png";
            }
            else
            {
                PrevButton.Source = "PreviousArrow_es.png";
                NextButton.Source = "NextArrow_es.png";
            }
        }
    }
}
