using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalveVio.Mobile.Services;
using TalveVio.Mobile.Services.Remote;
using Xamarin.Essentials;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// Starts the built backend stand-in (stubs/BookServer) on 127.0.0.1 with a free port, its
    /// test hooks and its catalogue naming an app version newer than the running one, points the
    /// app's four endpoint settings at it, collects the codes it prints on stdout, and stops it at
    /// the end.
    /// </summary>
    public sealed class BookServerFixture : IDisposable
    {
        private static readonly Regex CodeLine = new Regex(@"^code for (.+): (\d{6})$");

        private readonly HttpClient client = new HttpClient();
        private readonly List<string> output = new List<string>();
        private readonly Process process;

        public BookServerFixture()
        {
            BaseUrl = $"http://127.0.0.1:{FreePort()}/";
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var argument in new[] { ServerDll(), "--urls", BaseUrl.TrimEnd('/'), "--test-hooks", "--catalogue", CatalogueWithNewerVersion() })
            {
                start.ArgumentList.Add(argument);
            }
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                {
                    lock (output)
                    {
                        output.Add(e.Data);
                    }
                }
            };
            process.BeginOutputReadLine();
            WaitUntilAnswering();

            var settings = new SettingService();
            settings.IdentityEndPoint = BaseUrl;
            settings.BookStoreEndPoint = BaseUrl;
            settings.BookShelfEndPoint = BaseUrl;
            settings.CheckoutEndPoint = BaseUrl;
        }

        public string BaseUrl { get; }

        /// <summary>
        /// Runs a request that makes the server send a code, and gives its result with the code
        /// printed for the recipient (null when none came).
        /// </summary>
        public async Task<(T Result, string Code)> WithCodeAsync<T>(string recipient, Func<Task<T>> request)
        {
            var seen = Codes(recipient).Count;
            var result = await request();
            for (int i = 0; i < 100 && Codes(recipient).Count == seen; i++)
            {
                await Task.Delay(50);
            }
            return (result, Codes(recipient).Skip(seen).LastOrDefault());
        }

        /// <summary>
        /// Test hook: a signed, already expired access token (with a valid refresh token) for a user.
        /// </summary>
        public async Task<RefreshTokenResponse> ExpiredTokensAsync(string userName)
        {
            return JsonConvert.DeserializeObject<RefreshTokenResponse>(await HookAsync("test/tokens/expired?userName=" + Uri.EscapeDataString(userName)));
        }

        /// <summary>
        /// Test hook: the checkout is paid, as the payment provider would report it.
        /// </summary>
        public Task MarkPaidAsync(string sessionId)
        {
            return HookAsync("test/checkout/paid?sessionId=" + Uri.EscapeDataString(sessionId));
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill(true);
                process.WaitForExit(10_000);
            }
            process.Dispose();
            client.Dispose();
        }

        private List<string> Codes(string recipient)
        {
            lock (output)
            {
                return output.Select(x => CodeLine.Match(x)).Where(x => x.Success && x.Groups[1].Value == recipient).Select(x => x.Groups[2].Value).ToList();
            }
        }

        private async Task<string> HookAsync(string path)
        {
            using var response = await client.PostAsync(BaseUrl + path, null);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        private void WaitUntilAnswering()
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < deadline && !process.HasExited)
            {
                try
                {
                    if (client.GetAsync(BaseUrl + "ws/app-config").Result.StatusCode == HttpStatusCode.OK)
                    {
                        return;
                    }
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(200);
            }
            throw new InvalidOperationException("BookServer did not answer at " + BaseUrl + ":\n" + string.Join("\n", output));
        }

        /// <summary>
        /// The server's catalogue with a LatestAppVersion one major version above the app's.
        /// </summary>
        private static string CatalogueWithNewerVersion()
        {
            var catalogue = JObject.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(ServerDll()), "catalogue.json")));
            catalogue["appConfig"].Single(x => (string)x["key"] == "LatestAppVersion")["value"] = $"{Version.Parse(AppInfo.VersionString).Major + 1}.0.0";
            var path = Path.Combine(TestEnvironment.DataFolder, "catalogue.json");
            File.WriteAllText(path, catalogue.ToString());
            return path;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// stubs/BookServer/bin/&lt;configuration&gt;/net10.0/BookServer.dll, built first through the
        /// test project's reference.
        /// </summary>
        private static string ServerDll()
        {
            var outputFolder = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var configuration = outputFolder.Parent.Name;
            var root = outputFolder;
            while (!File.Exists(Path.Combine(root.FullName, "stubs", "BookServer", "BookServer.csproj")))
            {
                root = root.Parent ?? throw new DirectoryNotFoundException("stubs/BookServer is not above " + AppContext.BaseDirectory);
            }
            return Path.Combine(root.FullName, "stubs", "BookServer", "bin", configuration, "net10.0", "BookServer.dll");
        }
    }
}
