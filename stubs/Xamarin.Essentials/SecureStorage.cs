// Stand-in for Xamarin.Essentials' SecureStorage on the phone (the key store): values kept in their own file
// under the app's data folder.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly KeyValueFile _Store = new KeyValueFile("essentials.securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(_Store.TryGet(key, out var value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            _Store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => _Store.Remove(key);
    }
}
