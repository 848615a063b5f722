/*
 * Integration tests that fetch the program's pages through ProgramFixture clients, pull the values
 * each page writes into its script with PageValue, and then call the API with the token found
 * there. The tests share the Program collection, so they run one after another against the same
 * host. Tests that change server state, such as the saved column defaults or configuration
 * settings, put the old state back in a finally block so the other tests see the defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WeldeVik.Tests
{
    /// <summary>
    /// The main page with the portal stand-in (stubs/portal_server.py, demo customer 501 of company 1), the search
    /// test and ip pages, saved columns, and the feedback mail through the SMTP stand-in (stubs/mail).
    /// </summary>
    [Collection("Program")]
    public class ClientPageTests
    {
        private readonly ProgramFixture _program;

        public ClientPageTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Finds a line of the form name: value, with an optional trailing comma, and parses the
        /// value as JSON: the line maxRecords: "2000", gives the string 2000, because the lazy
        /// group stops before the comma. A missing name leaves the group empty and JToken.Parse
        /// throws; the name is put into the pattern unescaped.
        /// </summary>
        private static JToken PageValue(string page, string name)
        {
            return JToken.Parse(Regex.Match(page, "^\\s*" + name + ": (.*?),?$", RegexOptions.Multiline).Groups[1].Value);
        }

        [Fact]
        public async Task MainPageShowsThePortalFramesAndItsTokenOpensTheApi()
        {
            var response = await _program.Client().GetAsync("/");
            var page = await response.Content.ReadAsStringAsync();

            // The portal's session cookie is relayed as a session cookie.
            Assert.DoesNotContain("expires", response.Headers.GetValues("Set-Cookie").Single(c => c.StartsWith("CFID=")));
            Assert.Contains("<header>Demo Portal</header>", page);
            Assert.Contains("<footer>Demo Portal footer</footer>", page);
            // The sector filter the page starts with has seven entries.
            Assert.Equal(7, ((JObject) PageValue(page, "primaryUserFilters")["SectorId"]).Count);
            Assert.Equal("2000", (string) PageValue(page, "maxRecords"));
            // The token the page carries must open the API on its own.
            var client = _program.Client((string) PageValue(page, "token"));
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/api/place/1001")).StatusCode);
            // Company 1 is entitled to a metro for the list template, so the token allows list downloads: a report of
            // several places passes that check and meets the format check instead.
            var report = await client.PostAsync("/report/", ProgramFixture.Json(new { ReportFormat = "z", Ids = new[] { "1001", "1002" } }));
            Assert.Equal("Unsupported report format", await report.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task PostedSuggestionAndFiltersAreCarriedIntoThePage()
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "placeSuggestion", "{\"Id\":\"AUS-DT\",\"Description\":\"Downtown, Austin\",\"Source\":\"Dalberex\",\"PlaceType\":\"submarket\"}" },
                { "primaryUserFilters", "{\"SectorId\":{\"Apt\":true},\"YearBuiltLow\":\"1990\"}" }
            });
            var page = await (await _program.Client().PostAsync("/", form)).Content.ReadAsStringAsync();

            Assert.Equal("AUS-DT", (string) PageValue(page, "placeSuggestion")["Id"]);
            var filters = PageValue(page, "primaryUserFilters");
            // SectorId must come back exactly as posted, with only Apt, compared in compact form.
            Assert.Equal("{\"Apt\":true}", filters["SectorId"].ToString(Formatting.None));
            Assert.Equal("1990", (string) filters["YearBuiltLow"]);
        }

        [Fact]
        public async Task PortalAnswerWithoutPlaceSearchAndTheSearchTestRedirectToThePortalWhenAuthenticationIsEnforced()
        {
            // Port 0 lets the system pick a free port; the TcpListener is stopped only to free
            // that number for the HttpListener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string portal = "http://localhost:" + ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            using var httpListener = new HttpListener();
            httpListener.Prefixes.Add(portal + "/");
            httpListener.Start();
            // Answers exactly one request with HASPLACESEARCH false; awaiting this task after the
            // page call shows the page asked the configured portal.
            var answer = Task.Run(async () =>
            {
                var context = await httpListener.GetContextAsync();
                var body = Encoding.UTF8.GetBytes("{\"HASPLACESEARCH\":false}");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });

            // The settings are changed on the running host's configuration and restored in
            // finally, so later tests in the collection see the original portal and enforcement
            // values.
            var configuration = _program.Services.GetRequiredService<IConfiguration>();
            string cfServer = configuration["cfServer"], enforce = configuration["enforceAuthentication"];
            try
            {
                configuration["cfServer"] = portal;
                configuration["enforceAuthentication"] = "true";
                // Automatic redirects are off so that the 302 and its Location header can be
                // checked.
                var response = await _program.Client(allowAutoRedirect: false).GetAsync("/");

                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                Assert.Equal(new Uri(portal), response.Headers.Location);
                await answer;

                // The listener has already answered its one request, and the search test page must
                // still redirect to the portal.
                var searchTest = await _program.Client(allowAutoRedirect: false).GetAsync("/searchTest");
                Assert.Equal(HttpStatusCode.Redirect, searchTest.StatusCode);
                Assert.Equal(new Uri(portal), searchTest.Headers.Location);
            }
            finally
            {
                configuration["cfServer"] = cfServer;
                configuration["enforceAuthentication"] = enforce;
            }
        }

        [Fact]
        public async Task SavedColumnsAreTheOnlyVisibleTermsOnTheNextPage()
        {
            var client = _program.Client(_program.Token());
            // Term 99999 is not in the data dictionary.
            var terms = new[] { "1", "2", "3", "99999" }.Select(id => new { Id = id, Visible = id != "3" });
            try
            {
                // Term 3 is saved hidden and the unknown 99999 visible; the next page must show
                // exactly 1 and 2, in that order, as the visible terms.
                Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("/setDefaults/", ProgramFixture.Json(new { Terms = terms }))).StatusCode);
                var page = await _program.Client().GetStringAsync("/");

                Assert.Equal(new[] { "1", "2" }, PageValue(page, "dataDictionary")["Terms"].Where(t => (bool) t["Visible"]).Select(t => (string) t["Id"]));
            }
            finally
            {
                // Posting an empty list clears the saved columns, so the page falls back to the
                // dictionary's own defaults, which the check after the finally block expects to
                // show more than two visible terms.
                await client.PostAsync("/setDefaults/", ProgramFixture.Json(new { Terms = new object[0] }));
            }
            var defaults = await _program.Client().GetStringAsync("/");
            Assert.True(PageValue(defaults, "dataDictionary")["Terms"].Count(t => (bool) t["Visible"]) > 2);
        }

        [Fact]
        public async Task SearchTestPageHasATestTokenAndEverySectorTicked()
        {
            var page = await _program.Client().GetStringAsync("/searchTest");

            var sectors = (JObject) PageValue(page, "primaryUserFilters")["SectorId"];
            // Assert.Equal on sequences compares order, so the sectors must appear in exactly this
            // order, and each one must be ticked.
            Assert.Equal(new[] { "Apt", "Off", "Ret", "Ind", "Aff", "Sto", "Snr" }, sectors.Properties().Select(p => p.Name));
            Assert.All(sectors.Properties(), p => Assert.True((bool) p.Value));
            // An empty search body sent with the test page's token must be accepted.
            var search = await _program.Client((string) PageValue(page, "token")).PostAsync("/api/place/search", ProgramFixture.Json(new { }));
            Assert.Equal(HttpStatusCode.OK, search.StatusCode);
        }

        [Fact]
        public async Task IpPageShowsMachineAndCaller()
        {
            var page = await _program.Client().GetStringAsync("/ip");

            Assert.Contains("Machine: " + Environment.MachineName, page);
            // The caller is expected to appear as the loopback address.
            Assert.Contains("Your address: 127.0.0.1", page);
        }

        [Fact]
        public async Task FeedbackMailReachesTheMailServerWithTheConfiguredSenderListAndSubject()
        {
            // A fresh GUID makes the body unique, so Single finds this message even when mail from
            // earlier runs is still in the folder.
            string body = "Feedback " + Guid.NewGuid();
            var response = await _program.Client(_program.Token()).PostAsync("/email", ProgramFixture.Json(new { Body = body }));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);

            var root = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test output directory to the first directory that contains stubs.
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs")))
            {
                root = root.Parent;
            }
            // Each file in the new folder is one delivered message; Single throws unless exactly
            // one of them contains the body.
            string mail = Directory.GetFiles(Path.Combine(root.FullName, "stubs", "mail", "new"))
                .Select(File.ReadAllText)
                .Single(m => m.Contains(body));
            // The request carried only the body, so the sender, recipient and subject checked here
            // must come from the server's settings.
            Assert.Contains("From: noreply@portal.example", mail);
            Assert.Contains("To: feedback@portal.example", mail);
            Assert.Contains("Subject: Dalberex SE Property Feedback", mail);
        }
    }
}
