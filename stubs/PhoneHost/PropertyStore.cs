// Stand-in for Forms' Android property store: Application.Properties kept in PropertyStore.forms in the app's
// data folder (Essentials' FileSystem.AppDataDirectory), serialized with DataContractSerializer as on the phone.
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public sealed class PropertyStore : IDeserializer
    {
        static string FilePath => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(FilePath))
                return Task.FromResult<IDictionary<string, object>>(null);
            // A file that cannot be deserialized throws from this stub; Forms' Android
            // deserializer catches the failure and gives null instead.
            using (var stream = File.OpenRead(FilePath))
                return Task.FromResult((IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (var stream = File.Create(FilePath))
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }
}
