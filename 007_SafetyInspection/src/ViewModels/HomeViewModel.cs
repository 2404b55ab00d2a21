using System.Threading.Tasks;

namespace SafetyInspection.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        public HomeViewModel() : base(null)
        {
        }

        public string SearchFilter { get; set; }

        public Task RefreshList()
        {
            return Task.CompletedTask;
        }

        public Task LoadInitialData()
        {
            return Task.CompletedTask;
        }
    }
}
