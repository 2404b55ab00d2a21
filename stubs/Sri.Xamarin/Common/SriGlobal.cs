// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): app-wide service registration,
// kept in Xamarin.Forms' DependencyService.
using Xamarin.Forms;

namespace Sri.Xamarin.Common
{
    public static class SriGlobal
    {
        /// <summary>Registers one shared instance of T.</summary>
        public static void RegisterSingleton<T>(T instance) where T : class
        {
            DependencyService.RegisterSingleton<T>(instance);
        }

        /// <summary>Registers T, created when first asked for.</summary>
        public static void Register<T>() where T : class
        {
            DependencyService.Register<T>();
        }
    }
}
