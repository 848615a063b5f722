/*
 * Checks place search, secondary filtering, per-area counts and zip and submarket outlines on demo
 * rows split between an entitled metro and an unentitled one. Post sends a body with a token and
 * asserts 200 before parsing, and Ids sorts the returned ids so the assertions ignore result
 * order. Filter pairs the secondary filters with primary ones, defaulting to the Austin viewport.
 * The counts tests post without a token. The caching test changes a row and restores it in
 * finally, so the later tests see the original data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using WeldeVik.Services.DatabaseQueryService;
using Xunit;

namespace WeldeVik.Tests
{
    /// <summary>
    /// Place search, filter, counts and outlines on the demo rows: Austin (12420, places 1001-1004) is entitled to
    /// demo company 1, Dallas (19100, 2001-2002) is not.
    /// </summary>
    [Collection("Program")]
    public class PlaceSearchTests
    {
        /// <summary>
        /// A box from latitude 30.0 to 30.6 and longitude -98.0 to -97.5, which holds places 1001
        /// to 1004 but not the Dallas rows.
        /// </summary>
        private static readonly object Austin = new { NorthEast = new { Lat = 30.6, Lng = -97.5 }, SouthWest = new { Lat = 30.0, Lng = -98.0 } };
        private readonly ProgramFixture _program;

        public PlaceSearchTests(ProgramFixture program)
        {
            _program = program;
        }

        private async Task<JObject> Post(string path, object body)
        {
            var response = await _program.Client(_program.Token()).PostAsync(path, ProgramFixture.Json(body));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        private static string[] Ids(JToken placeList)
        {
            // Sorted so that the comparison does not depend on the order in which the server lists
            // places.
            return placeList.Select(p => (string) p["id"]).OrderBy(id => id).ToArray();
        }

        private Task<JObject> Filter(object secondaryUserFilters, object primaryUserFilters = null)
        {
            // A null primaryUserFilters falls back to the Austin viewport, so most calls only need
            // to pass the secondary part.
            return Post("/api/place/filter", new { PrimaryUserFilters = primaryUserFilters ?? new { ViewPort = Austin }, SecondaryUserFilters = secondaryUserFilters });
        }

        [Fact]
        public async Task SearchFindsPlacesInTheMapAreaWithThePoolAndEverySecondaryFilterTicked()
        {
            var result = await Post("/api/place/search", new { ViewPort = Austin });

            Assert.Equal(new[] { "1001", "1002", "1003", "1004" }, Ids(result["placeList"]));
            Assert.All(result["placeList"], p => Assert.True((bool) p["isEntitled"]));
            Assert.Equal(2, (int) result["placePoolDto"]["submarketCount"]["AUS-DT"]);
            // Every submarket present in the results is offered as a secondary filter that is
            // already ticked.
            var submarketIds = (JObject) result["secondaryUserFiltersDto"]["submarketId"];
            Assert.Equal(new[] { "AUS-DT", "AUS-N" }, submarketIds.Properties().Select(p => p.Name).OrderBy(n => n));
            Assert.All(submarketIds.Properties(), p => Assert.True((bool) p.Value));
        }

        [Fact]
        public async Task SearchAppliesDrawnPolygonSectorsAndPrimaryRanges()
        {
            // A single ring of five points whose last point repeats the first, drawn around
            // downtown; only 1001 and 1002 fall inside it.
            var downtown = new[] { new[] { new { Lat = 30.29, Lng = -97.76 }, new { Lat = 30.29, Lng = -97.72 }, new { Lat = 30.25, Lng = -97.72 }, new { Lat = 30.25, Lng = -97.76 }, new { Lat = 30.29, Lng = -97.76 } } };
            Assert.Equal(new[] { "1001", "1002" }, Ids((await Post("/api/place/search", new { CustomPolygon = downtown }))["placeList"]));

            // Only ticked sectors select places, so Apt and Aff give 1001 and 1003, and the false
            // Off entry adds nothing.
            var sectors = new Dictionary<string, bool> { { "Apt", true }, { "Aff", true }, { "Off", false } };
            Assert.Equal(new[] { "1001", "1003" }, Ids((await Post("/api/place/search", new { ViewPort = Austin, SectorId = sectors }))["placeList"]));

            // Range bounds are sent as strings, and a high bound alone means "at most", here
            // 200000 square feet.
            Assert.Equal(new[] { "1003", "1004" }, Ids((await Post("/api/place/search", new { ViewPort = Austin, SizeSqftHigh = "200000" }))["placeList"]));
            // SizeType "Unit" makes the size range count units instead of square feet.
            Assert.Equal(new[] { "1001", "1003" }, Ids((await Post("/api/place/search", new { ViewPort = Austin, SizeType = "Unit", SizeUnitLow = "100" }))["placeList"]));
            Assert.Equal(new[] { "1001" }, Ids((await Post("/api/place/search", new { ViewPort = Austin, Contacts = "lone star" }))["placeList"]));
        }

        [Fact]
        public async Task FilterAppliesSecondaryCheckBoxRangeTextAndSuppressBlankFilters()
        {
            var result = await Filter(new { SubmarketId = new Dictionary<string, bool> { { "AUS-DT", true }, { "AUS-N", false } } });
            Assert.Equal(new[] { "1001", "1002" }, Ids(result["placeList"]));
            // The pool of a check-box filter ignores that filter itself, so unticked submarkets stay to choose from.
            Assert.Equal(2, (int) result["placePoolDto"]["submarketCount"]["AUS-N"]);

            // VacancyLow alone is an open-ended minimum on a fractional scale: 0.05 is 5%, the
            // scale the workbook shows as 5.2% for 1001.
            Assert.Equal(new[] { "1001", "1002", "1004" }, Ids((await Filter(new { VacancyLow = "0.05" }))["placeList"]));
            // Adding the high bound drops 1002, so its vacancy lies above 0.1.
            Assert.Equal(new[] { "1001", "1004" }, Ids((await Filter(new { VacancyLow = "0.05", VacancyHigh = "0.1" }))["placeList"]));
            Assert.Equal(new[] { "1001" }, Ids((await Filter(new { Owner = "CONGRESS" }))["placeList"]));
            // The suppress-blank flag keeps only places whose developer phone has a value.
            Assert.Equal(new[] { "1001", "1002" }, Ids((await Filter(new { SuppressBlankDeveloperPhone = true }))["placeList"]));
        }

        [Fact]
        public async Task FilterCanSuppressPlacesOutsideTheCompanysEntitlement()
        {
            // An empty sector map with no viewport widens the search beyond Austin, so the Dallas
            // rows 2001 and 2002 appear as not entitled.
            var everywhere = new { SectorId = new Dictionary<string, bool>() };
            var all = await Filter(new { }, everywhere);
            Assert.Equal(new[] { "2001", "2002" }, all["placeList"].Where(p => !(bool) p["isEntitled"]).Select(p => (string) p["id"]).OrderBy(id => id));
            Assert.False((bool) all["placePoolDto"]["isEntitled"]);

            // SuppressNonEntitled removes the Dallas rows and leaves only the four Austin places.
            var entitled = await Filter(new { SuppressNonEntitled = true }, everywhere);
            Assert.Equal(new[] { "1001", "1002", "1003", "1004" }, Ids(entitled["placeList"]));
        }

        [Fact]
        public async Task PoolGivesLowMeanMedianAndHighForOddAndEvenCounts()
        {
            var even = (await Post("/api/place/search", new { ViewPort = Austin }))["placePoolDto"];
            // Four years give an even count: 1989, 1998, 2004 and 2008. The median is the mean of
            // the middle two, (1998 + 2004) / 2 = 2001, and the mean is 7999 / 4 = 1999.75.
            Assert.Equal(new[] { 1989m, 1999.75m, 2001m, 2008m }, new[] { "Low", "Mean", "Median", "High" }.Select(s => (decimal) even["yearBuilt" + s]));

            var sectors = new Dictionary<string, bool> { { "Apt", true }, { "Off", true }, { "Aff", true }, { "Ret", false } };
            var odd = (await Post("/api/place/search", new { ViewPort = Austin, SectorId = sectors }))["placePoolDto"];
            // Leaving out Retail drops 1989, leaving three years (1998, 2004, 2008), so the median
            // is the middle value, 2004.
            Assert.Equal(new[] { 1998m, 2004m, 2008m }, new[] { "Low", "Median", "High" }.Select(s => (decimal) odd["yearBuilt" + s]));
            // Places without a value are left out: only 1001 and 1003 have units.
            Assert.Equal(200m, (decimal) odd["sizeUnitMean"]);
        }

        [Fact]
        public async Task CountsArePerStateOrPerCountyWithinAState()
        {
            // Without State, counts are grouped per state under its FIPS code, and Apt with Off
            // gives the three matching Texas places.
            var byState = JArray.Parse(await (await _program.Client().PostAsync("/api/place/counts", ProgramFixture.Json(new { SectorId = new[] { "Apt", "Off" } }))).Content.ReadAsStringAsync());
            Assert.Equal("[{\"value\":3,\"fips\":\"48\",\"fipsLabel\":\"TX\"}]", byState.ToString(Newtonsoft.Json.Formatting.None));

            // With State set, counts are grouped per county. Adding Ind brings in Dallas place
            // 2002 alongside 2001, while Travis counts 1001 and 1002.
            var byCounty = JArray.Parse(await (await _program.Client().PostAsync("/api/place/counts", ProgramFixture.Json(new { State = "TX", SectorId = new[] { "Apt", "Off", "Ind" } }))).Content.ReadAsStringAsync());
            Assert.Equal(new[] { "48113 Dallas 2", "48453 Travis 2" }, byCounty.Select(c => $"{c["fips"]} {c["fipsLabel"]} {c["value"]}"));
        }

        [Fact]
        public async Task CountsAreCachedPerRequest()
        {
            // The cache is keyed by the request, so only an identical body is answered from it.
            var request = new { State = "TX", SectorId = new[] { "Ret" } };
            var client = _program.Client();
            var database = _program.Services.GetRequiredService<IDatabaseQueryService>();
            var first = await client.PostAsync("/api/place/counts", ProgramFixture.Json(request));
            try
            {
                // Moves 2002 into Retail. The identical request that follows still returns the
                // first body, which shows it came from the cache.
                database.ExecuteQueryString("UPDATE place SET sectorid = 'Ret' WHERE id = '2002'");
                var cached = await client.PostAsync("/api/place/counts", ProgramFixture.Json(request));
                Assert.Equal(await first.Content.ReadAsStringAsync(), await cached.Content.ReadAsStringAsync());

                // Adding "Sto" changes the request, so this one misses the cache and sees the
                // update, giving two counties: Travis for 1004 and Dallas for 2002.
                var uncached = JArray.Parse(await (await client.PostAsync("/api/place/counts", ProgramFixture.Json(new { State = "TX", SectorId = new[] { "Ret", "Sto" } }))).Content.ReadAsStringAsync());
                Assert.Equal(2, uncached.Count);
            }
            finally
            {
                // Puts back 2002's original sector "Ind", which
                // CountsArePerStateOrPerCountyWithinAState relies on.
                database.ExecuteQueryString("UPDATE place SET sectorid = 'Ind' WHERE id = '2002'");
            }
        }

        [Fact]
        public async Task ZipOutlineIsTheZipContainingThePointAndEmptyOutsideEveryZip()
        {
            var client = _program.Client(_program.Token());
            // The point lies in one zip, returned as a single ring of lat/lng points, and one
            // known corner of that ring is checked.
            var zip = JArray.Parse(await (await client.PostAsync("/api/shape/zip/", ProgramFixture.Json(new { Lat = 30.27, Lng = -97.745 }))).Content.ReadAsStringAsync());
            Assert.Single(zip);
            Assert.Contains(zip[0], p => (double) p["lat"] == 30.28 && (double) p["lng"] == -97.76);

            // A point outside every zip gives 200 with an empty array, unlike searchByPoint, which
            // answers 404.
            var none = await client.PostAsync("/api/shape/zip/", ProgramFixture.Json(new { Lat = 31.0, Lng = -99.0 }));
            Assert.Equal(HttpStatusCode.OK, none.StatusCode);
            Assert.Equal("[]", await none.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task SubmarketOutlinesAreNamedPerMetro()
        {
            // 12420 is the Austin metro's code in the demo data, and its two submarket outlines
            // come back with names.
            var shapes = JArray.Parse(await _program.Client(_program.Token()).GetStringAsync("/api/shape/submarket/12420"));

            Assert.Equal(new[] { "Downtown", "North" }, shapes.Select(s => (string) s["name"]));
            // The first ring of the Downtown outline has five points.
            Assert.Equal(5, shapes[0]["polygon"][0].Count());
        }
    }
}
