// Stand-in for the app's REST API and blob storage (not the real backend): the seed data file
// (catalogue.json beside the server) that the in-memory state starts from, with the app config
// that ws/app-config answers.
using System.Text.Json;

namespace BookServer
{
    public class Catalogue
    {
        public List<Author> Authors { get; set; } = new List<Author>();

        public List<Book> Books { get; set; } = new List<Book>();

        public List<SeedUser> Users { get; set; } = new List<SeedUser>();

        public List<SeedRating> Ratings { get; set; } = new List<SeedRating>();

        public List<ConfigEntry> AppConfig { get; set; } = new List<ConfigEntry>();

        public static Catalogue Load(string path)
        {
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            JsonSetup.Apply(options);
            return JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(path), options);
        }
    }
}
