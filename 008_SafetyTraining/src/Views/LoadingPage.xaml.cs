/*
 * Code-behind for a page defined in compiled XAML; the constructor only loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class LoadingPage : ContentPage
  {
    public LoadingPage()
    {
#pragma warning disable
      InitializeComponent();
#pragma warning restore
    }
  }
}
