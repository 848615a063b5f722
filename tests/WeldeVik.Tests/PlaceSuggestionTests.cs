/*
 * Tests the place-suggestion endpoint end to end, using HTTP clients from the shared program
 * fixture against demo rows in the database. A GET with an input returns a JSON array of
 * suggestions. These tests show that database matches suppress maps matches, that maps matches
 * appear only when the database has none, and that empty input is refused. A POST to the same path
 * with a suggestion's id, source and place type returns its detail (view port, outline or point,
 * place id). A POST to /point returns the smallest stored area holding a coordinate, or no
 * content.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WeldeVik.Tests
{
    /// <summary>
    /// Suggestions from the demo rows and, failing those, from the maps stand-in (stubs/maps_server.py).
    /// </summary>
    [Collection("Program")]
    public class PlaceSuggestionTests
    {
        private readonly ProgramFixture _program;

        public PlaceSuggestionTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// The input is concatenated into the query string as is, and GetStringAsync throws on a
        /// non-success status, so this helper only suits inputs that should succeed.
        /// </summary>
        private async Task<JArray> Suggestions(string input)
        {
            return JArray.Parse(await _program.Client().GetStringAsync("/api/placeSuggestion?input=" + input));
        }

        /// <summary>
        /// Checks for 200 before parsing, so a wrong status fails as a status mismatch rather than
        /// as a JSON parse error.
        /// </summary>
        private async Task<JObject> Detail(string path, object body)
        {
            var response = await _program.Client().PostAsync(path, ProgramFixture.Json(body));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task DatabaseSuggestionsComeAloneWhenThereAreAny()
        {
            var suggestions = await Suggestions("Austin");

            // Assert.Equal compares the sequences element by element, so this pins both how many
            // suggestions of each place type come back and their order: metro, then submarkets,
            // then addresses.
            Assert.Equal(new[] { "metro", "submarket", "submarket", "address", "address", "address", "address" }, suggestions.Select(s => (string) s["placeType"]));
            // The maps stand-in also knows places in Austin, but it is not asked.
            Assert.All(suggestions, s => Assert.Equal("Dalberex", (string) s["source"]));
        }

        [Fact]
        public async Task MapsSuggestionsComeWhenTheDatabaseHasNone()
        {
            var suggestions = await Suggestions("capitol");

            // Assert.Single fails unless there is exactly one suggestion, and returns it so its
            // source can be read.
            Assert.Equal("Google", (string) Assert.Single(suggestions)["source"]);
            Assert.Equal("maps-capitol", (string) suggestions[0]["id"]);
        }

        [Fact]
        public async Task EmptyInputIsABadRequest()
        {
            // Calls GetAsync directly, because the Suggestions helper would throw on the 400
            // instead of exposing the status.
            Assert.Equal(HttpStatusCode.BadRequest, (await _program.Client().GetAsync("/api/placeSuggestion?input=")).StatusCode);
        }

        [Fact]
        public async Task AreaDetailHasItsOutlineAndNoPlace()
        {
            var detail = await Detail("/api/placeSuggestion", new { Id = "AUS-DT", Description = "Downtown, Austin", Source = "Dalberex", PlaceType = "submarket" });

            Assert.Equal(30.29, (double) detail["viewPort"]["northEast"]["lat"]);
            // An area comes back with its outline, and the first entry of locationPolygon holds
            // five coordinates; its placeId is an empty string rather than missing.
            Assert.Equal(5, detail["locationPolygon"][0].Count());
            Assert.Equal("", (string) detail["placeId"]);
        }

        [Fact]
        public async Task AddressDetailHasItsPointSectorAndPlace()
        {
            var detail = await Detail("/api/placeSuggestion", new { Id = "1001", Description = "100 Congress Ave", Source = "Dalberex", PlaceType = "address" });

            Assert.Equal(-97.745, (double) detail["locationPoint"]["lng"]);
            Assert.Equal("Apt", (string) detail["sectorId"]);
            Assert.Equal("1001", (string) detail["placeId"]);
        }

        [Fact]
        public async Task MapsDetailIsMatchedToAPlaceByItsPoint()
        {
            var lofts = await Detail("/api/placeSuggestion", new { Id = "maps-congress-lofts", Description = "Congress Lofts", Source = "Google", PlaceType = "premise" });
            // A maps suggestion carries no database id, so placeId "1001" can only come from
            // matching its point to the address row; the town below matches none and gets "".
            Assert.Equal("1001", (string) lofts["placeId"]);
            // The third argument compares after rounding to six decimal places, so small
            // floating-point differences in the view port do not fail the test.
            Assert.Equal(30.278, (double) lofts["viewPort"]["northEast"]["lat"], 6);

            var town = await Detail("/api/placeSuggestion", new { Id = "maps-round-rock", Description = "Round Rock, TX, USA", Source = "Google", PlaceType = "locality" });
            Assert.Equal("", (string) town["placeId"]);
        }

        [Fact]
        public async Task UnknownSourceIsRefused()
        {
            var response = await _program.Client().PostAsync("/api/placeSuggestion", ProgramFixture.Json(new { Id = "AUS-DT", Source = "Other", PlaceType = "submarket" }));

            // An unrecognised source ends in a 500, not a 400; this test pins that outcome.
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        }

        [Fact]
        public async Task PointGivesTheSmallestAreaContainingIt()
        {
            // A point inside downtown yields AUS-DT, while a point elsewhere in the metro falls
            // back to metro 12420.
            var area = await Detail("/api/placeSuggestion/point", new { Lat = 30.27, Lng = -97.74 });
            Assert.Equal("AUS-DT", (string) area["id"]);
            Assert.Equal("Downtown, Austin", (string) area["description"]);

            var metro = await Detail("/api/placeSuggestion/point", new { Lat = 30.1, Lng = -97.9 });
            Assert.Equal("12420", (string) metro["id"]);

            // Posts directly because the Detail helper insists on 200; a coordinate inside no
            // stored area gives 204.
            var none = await _program.Client().PostAsync("/api/placeSuggestion/point", ProgramFixture.Json(new { Lat = 10.0, Lng = 10.0 }));
            Assert.Equal(HttpStatusCode.NoContent, none.StatusCode);
        }
    }
}
