// Stand-in for Xamarin.CommunityToolkit (not served here): a command with a typed parameter whose work is awaited.
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public interface IAsyncCommand<T> : ICommand
    {
        Task ExecuteAsync(T parameter);

        void RaiseCanExecuteChanged();
    }
}
