// Stand-in for the Android store of Application.Properties (not the real library): the
// dictionary is kept in PropertyStore.forms in the isolated storage stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class PropertiesDeserializer : IDeserializer
    {
        private const string FileName = "PropertyStore.forms";

        private readonly AppIsolatedStorageFile store;

        public PropertiesDeserializer(AppIsolatedStorageFile store)
        {
            this.store = store;
        }

        public async Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!await store.GetFileExistsAsync(FileName))
            {
                return new Dictionary<string, object>();
            }
            try
            {
                using (var stream = await store.OpenFileAsync(FileName, FileMode.Open, FileAccess.Read))
                {
                    return (IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"[Android] could not read {FileName}: {ex.Message}");
                return new Dictionary<string, object>();
            }
        }

        public async Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (var stream = await store.OpenFileAsync(FileName, FileMode.Create, FileAccess.Write))
            {
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
            }
        }
    }
}
