// Stand-in for the app's REST API and blob storage (not the real backend): the server's own start
// options; everything else (such as --urls) goes to ASP.NET Core.
//   --test-hooks            adds the routes only tests may call (mark a checkout paid, issue an
//                           expired access token); without it those routes do not exist
//   --token-minutes N       lifetime of an access token (default 30)
//   --catalogue PATH        seed data file (default catalogue.json beside the server)
namespace BookServer
{
    public class ServerOptions
    {
        public bool TestHooks { get; private set; }

        public TimeSpan AccessTokenLifetime { get; private set; } = TimeSpan.FromMinutes(30);

        public string CataloguePath { get; private set; } = Path.Combine(AppContext.BaseDirectory, "catalogue.json");

        public string[] HostArgs { get; private set; }

        public static ServerOptions Parse(string[] args)
        {
            var options = new ServerOptions();
            var rest = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--test-hooks":
                        options.TestHooks = true;
                        break;
                    case "--token-minutes" when i + 1 < args.Length:
                        options.AccessTokenLifetime = TimeSpan.FromMinutes(double.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "--catalogue" when i + 1 < args.Length:
                        options.CataloguePath = args[++i];
                        break;
                    default:
                        rest.Add(args[i]);
                        break;
                }
            }
            options.HostArgs = rest.ToArray();
            return options;
        }
    }
}
