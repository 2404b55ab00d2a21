// Stand-in for the phone's key-value stores (Preferences, SecureStorage): one JSON file a store, kept in
// FileSystem.AppDataDirectory, read once and written through on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    internal class KeyValueFile
    {
        private readonly object _Lock = new object();
        private readonly string _FileName;
        private string _Path;
        private Dictionary<string, string> _Values;

        public KeyValueFile(string fileName)
        {
            _FileName = fileName;
        }

        private Dictionary<string, string> Values
        {
            get
            {
                var path = System.IO.Path.Combine(FileSystem.AppDataDirectory, _FileName);
                if (_Values == null || _Path != path)
                {
                    _Path = path;
                    _Values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return _Values;
            }
        }

        public bool TryGet(string key, out string value)
        {
            lock (_Lock)
                return Values.TryGetValue(key, out value);
        }

        public bool ContainsKey(string key)
        {
            lock (_Lock)
                return Values.ContainsKey(key);
        }

        public void Set(string key, string value)
        {
            lock (_Lock)
            {
                Values[key] = value;
                Save();
            }
        }

        public bool Remove(string key)
        {
            lock (_Lock)
            {
                var removed = Values.Remove(key);
                if (removed)
                    Save();
                return removed;
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_Path));
            File.WriteAllText(_Path, JsonSerializer.Serialize(_Values));
        }
    }
}
