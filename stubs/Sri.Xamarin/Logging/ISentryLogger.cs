// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): error reporting service.
namespace Sri.Xamarin.Logging
{
    public interface ISentryLogger
    {
        void AddUserInfo(string userId, string email, string name);
        void RemoveUserInfo();
    }
}
