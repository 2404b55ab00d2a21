// Stand-in for Xamarin.Essentials' ContactEmail: one mail address of a phone contact.
namespace Xamarin.Essentials
{
    public class ContactEmail
    {
        public ContactEmail(string emailAddress)
        {
            EmailAddress = emailAddress;
        }

        public string EmailAddress { get; set; }
    }
}
