using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditQuestionPage : ContentPage
    {
    }
}
