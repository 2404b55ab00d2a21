// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the base of an app's service
// registrar; Builder registers the app's services with SriGlobal.
namespace Sri.Xamarin.Common
{
    public abstract class DependencyResolverBase
    {
        public abstract void Builder();
    }
}
