// Stand-in for Xamarin.Essentials' WebAuthenticatorResult: what a sign-in service sends back.
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public class WebAuthenticatorResult
    {
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
