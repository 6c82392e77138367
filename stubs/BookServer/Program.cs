// Stand-in for the app's REST API and blob storage (not the real backend): one host serves the
// identity, store, shelf and checkout bases and the book files, from in-memory state seeded from
// catalogue.json. Start: dotnet run --project stubs/BookServer -- --urls http://127.0.0.1:5080
using BookServer;

var options = ServerOptions.Parse(args);
var builder = WebApplication.CreateBuilder(options.HostArgs);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(x => JsonSetup.Apply(x.SerializerOptions));
builder.Services.AddSingleton(options);
builder.Services.AddSingleton(new ServerState(Catalogue.Load(options.CataloguePath)));
builder.Services.AddSingleton<TokenService>();
builder.Services.AddSingleton<SessionService>();
builder.Services.AddSingleton<OneTimeCodes>();
builder.Services.AddSingleton<BookFiles>();
builder.Services.AddSingleton<BookViews>();

var app = builder.Build();
app.MapIdentity();
app.MapOtp();
app.MapStore();
app.MapShelf();
app.MapFiles();
app.MapPayments();
if (options.TestHooks)
{
    app.MapTestHooks();
    Console.WriteLine("test hooks are on: checkouts can be marked paid");
}
app.Run();
