// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): error reporting. No network here:
// it only keeps the user the reports would be tagged with.
namespace Sri.Xamarin.Logging
{
    public class SentryLogger : ISentryLogger
    {
        public string UserId { get; private set; }
        public string Email { get; private set; }
        public string Name { get; private set; }

        public void AddUserInfo(string userId, string email, string name)
        {
            UserId = userId;
            Email = email;
            Name = name;
        }

        public void RemoveUserInfo()
        {
            UserId = null;
            Email = null;
            Name = null;
        }
    }
}
