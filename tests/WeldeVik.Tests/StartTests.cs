/*
 * Checks that basic endpoints answer anonymously and that switching the database through
 * /setDbConfig changes what later queries use. SwitchDatabase requests the switch, then polls
 * /configInfo up to 50 times at 200 ms (about 10 s) until both values appear. The switch test
 * shows an anonymous request is refused and leaves the settings untouched. With a token, it moves
 * to a reachable server (200) and then to a missing catalog (500), and restores localhost/weldevik
 * at the end.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WeldeVik.Tests
{
    [Collection("Program")]
    public class StartTests
    {
        private readonly ProgramFixture _program;

        public StartTests(ProgramFixture program)
        {
            _program = program;
        }

        [Fact]
        public async Task ChartHelloAnswersAnonymously()
        {
            var response = await _program.Client().GetAsync("/api/chart/");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("Hello World!!!", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ErrorPageAnswers500()
        {
            // Requesting the error route directly returns 500.
            Assert.Equal(HttpStatusCode.InternalServerError, (await _program.Client().GetAsync("/error")).StatusCode);
        }

        /// <summary>
        /// Switches the database and waits until /configInfo shows it, as the settings file is reloaded when it changes.
        /// </summary>
        private static async Task SwitchDatabase(HttpClient client, string serverName, string initialCatalog)
        {
            // The response status is not checked here; only the values shown by /configInfo prove
            // that the switch took effect.
            await client.GetAsync($"/setDbConfig?serverName={serverName}&initialCatalog={initialCatalog}");
            for (int i = 0; i < 50; i++)
            {
                var config = JObject.Parse(await client.GetStringAsync("/configInfo"));
                if ((string) config["serverName"] == serverName && (string) config["initialCatalog"] == initialCatalog)
                {
                    return;
                }
                await Task.Delay(200);
            }
            // Reached only when none of the 50 polls showed both values, and it fails the test.
            Assert.Fail($"/configInfo never showed {serverName}/{initialCatalog}");
        }

        [Fact]
        public async Task DatabaseSwitchRewritesSettingsAndLaterQueriesUseThem()
        {
            var anonymous = await _program.Client().GetAsync("/setDbConfig?serverName=192.0.2.10&initialCatalog=weldevik");
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
            // The refused request must leave serverName at localhost.
            Assert.Equal("localhost", (string) JObject.Parse(await _program.Client().GetStringAsync("/configInfo"))["serverName"]);

            var client = _program.Client(_program.Token());
            try
            {
                await SwitchDatabase(client, "127.0.0.1", "weldevik");
                Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/searchTest")).StatusCode);

                await SwitchDatabase(client, "localhost", "no_such_catalog");
                Assert.Equal(HttpStatusCode.InternalServerError, (await client.GetAsync("/searchTest")).StatusCode);
            }
            finally
            {
                // This runs in finally, so it restores the database even when an assertion above
                // fails; other tests share the same fixture and settings file.
                await SwitchDatabase(client, "localhost", "weldevik");
            }
            // Confirms that the restored settings serve queries again.
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/searchTest")).StatusCode);
        }
    }
}
