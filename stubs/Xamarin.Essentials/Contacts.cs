// Stand-in for Xamarin.Essentials' Contacts: the phone's address book is typed at the host's screen as
// "Name <address>; Name <address>" (nothing typed: an empty address book).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Contacts
    {
        public static async Task<IEnumerable<Contact>> GetAllAsync()
        {
            var answer = await HostScreen.Ask("contacts (Name <address>; Name <address>)");
            var contacts = new List<Contact>();
            foreach (var entry in (answer ?? string.Empty).Split(';'))
            {
                var match = Regex.Match(entry, @"^\s*(.*?)\s*<\s*([^>]+?)\s*>\s*$");
                if (match.Success)
                    contacts.Add(new Contact { DisplayName = match.Groups[1].Value, Emails = { new ContactEmail(match.Groups[2].Value) } });
            }
            return contacts;
        }
    }
}
