// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): something a behavior runs.
namespace Sri.Xamarin.Behaviors
{
    public interface IAction
    {
        bool Execute(object sender, object parameter);
    }
}
