// Stand-in for Xamarin.Essentials' Contact: one entry of the phone's address book.
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public class Contact
    {
        public string DisplayName { get; set; }

        public List<ContactEmail> Emails { get; set; } = new List<ContactEmail>();
    }
}
