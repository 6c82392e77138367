// Stand-in for the app's REST API and blob storage (not the real backend): the wire conventions
// the app reads: camelCase names (the web defaults) and enums by name.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BookServer
{
    public static class JsonSetup
    {
        public static void Apply(JsonSerializerOptions options)
        {
            options.Converters.Add(new JsonStringEnumConverter());
        }
    }
}
