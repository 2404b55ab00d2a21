// Stand-in for Xamarin.Essentials' Email: the mail draft the phone's mail app would open is shown on the
// host's screen.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            HostScreen.Show("[mail] to: " + string.Join(", ", message?.To ?? new System.Collections.Generic.List<string>())
                            + " | subject: " + message?.Subject + " | body: " + message?.Body);
            return Task.CompletedTask;
        }
    }
}
