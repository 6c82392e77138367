using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// The countries the user can pick from, read once from the embedded countries.json (name,
    /// ISO 3166 code and dialling code of each), sorted by name.
    /// </summary>
    public static class CountryList
    {
        private const string ResourceName = "TalveVio.Mobile.Models.countries.json";

        private static readonly Lazy<IReadOnlyList<CountryModel>> countries = new Lazy<IReadOnlyList<CountryModel>>(Load);

        public static IReadOnlyList<CountryModel> All => countries.Value;

        /// <summary>
        /// The country with this name or two-letter code, ignoring case; null when there is none.
        /// </summary>
        public static CountryModel Find(string nameOrCode)
        {
            if (string.IsNullOrWhiteSpace(nameOrCode))
            {
                return null;
            }
            var key = nameOrCode.Trim();
            return All.FirstOrDefault(x => string.Equals(x.Code, key, StringComparison.OrdinalIgnoreCase))
                ?? All.FirstOrDefault(x => string.Equals(x.Name, key, StringComparison.OrdinalIgnoreCase));
        }

        private static IReadOnlyList<CountryModel> Load()
        {
            using (var stream = typeof(CountryList).Assembly.GetManifestResourceStream(ResourceName))
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<List<CountryModel>>(reader.ReadToEnd());
            }
        }
    }
}
