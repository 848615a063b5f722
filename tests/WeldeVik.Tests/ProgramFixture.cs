/*
 * Starts the real program once, on a Kestrel port picked at start-up, and gives tests HTTP clients
 * aimed at it. The constructor fixes the environment and working directory before starting the
 * server, then reads the address the server actually bound. Client builds a fresh HttpClient on
 * that address, optionally carrying a bearer token from Token, and Json turns request bodies into
 * JSON content. ProgramCollection makes every test class in the "Program" collection share one
 * fixture, so they share server state such as the settings file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using WeldeVik.Services.JwtService;
using Xunit;

namespace WeldeVik.Tests
{
    /// <summary>
    /// The program as Program.Main joins it, on Kestrel (the controllers read the caller's address), run from the
    /// test output folder that holds its settings and resource folders, against the database and stand-ins that
    /// stubs/services.sh starts.
    /// </summary>
    public class ProgramFixture : WebApplicationFactory<Program>
    {
        public ProgramFixture()
        {
            // Both must be set before StartServer, because the host reads its environment and
            // resolves relative settings and resource paths when it starts.
            Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "Development");
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // Port 0 lets the operating system choose a free port, so the real address is known
            // only after the server starts.
            UseKestrel(0);
            StartServer();
            BaseAddress = new Uri(Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
        }

        public Uri BaseAddress { get; }

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseContentRoot(AppContext.BaseDirectory);
            builder.UseEnvironment("Development");
        }

        /// <summary>
        /// The token comes from the program's own JWT service, so it is signed the way the server
        /// checks it; only the company id and the two flags can be varied.
        /// </summary>
        public string Token(string companyId = "1", bool allowListViewDownload = true, bool hasPreflightDashboard = true)
        {
            return Services.GetRequiredService<IJwtService>()
                .GetJwtToken("501", "Demo Customer", companyId, "Demo Company", "", "", allowListViewDownload, hasPreflightDashboard);
        }

        public HttpClient Client(string token = null, bool allowAutoRedirect = true)
        {
            // Each call gets its own handler, so the redirect setting and the auth header apply to
            // that client alone.
            var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = allowAutoRedirect }) { BaseAddress = BaseAddress };
            if (token != null)
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return client;
        }

        public static StringContent Json(object body)
        {
            return new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
