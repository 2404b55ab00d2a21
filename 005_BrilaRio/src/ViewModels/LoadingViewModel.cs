using BrilaRio.Services;
using Splat;
using Xamarin.Forms;

namespace BrilaRio.ViewModels
{
    /// <summary>
    /// The launcher needs no sign-in, so the loading page goes on to the module menu.
    /// </summary>
    public class LoadingViewModel : BaseViewModel
    {
        public Command PageAppearingCommand { get; }
        public Command PageDisappearingCommand { get; }

        public LoadingViewModel() : base(Locator.Current.GetService<IAppNavigation>())
        {
            PageAppearingCommand = new Command(async () => await AppNavigation.NavigateTo("//ItemsPage"));
            PageDisappearingCommand = new Command(() => IsBusy = false);
        }
    }
}
