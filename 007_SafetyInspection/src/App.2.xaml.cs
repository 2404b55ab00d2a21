/*
 * Starts the app on the launch screen view and exposes two single-slot semaphores for serializing
 * work.
 */
using System.Threading;
using Xamarin.Forms;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace SafetyInspection
{
    public partial class App : Application
    {
        public static App SharedInstance { get; } = new App();

        /// <summary>
        /// An initial and maximum count of 1 admit only one holder at a time.
        /// </summary>
        public SemaphoreSlim rangeChangeSemaphore = new SemaphoreSlim(1, 1);

        public SemaphoreSlim moduleReadSemaphore = new SemaphoreSlim(1, 1);

        public App()
        {
            InitializeComponent();

            this.MainPage = ViewControllerFactory.CreateViewController(ViewType.LaunchScreenView);
        }
    }
}
