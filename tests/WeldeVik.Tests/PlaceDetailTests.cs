/*
 * Checks the place detail API, the point lookup, the street view page and usage logging against
 * the demo rows. GetPlace fetches /api/place/{id} with a token whose preflight claim can be
 * switched. LastUsage reads the newest usage_log row straight from the database, so each usage
 * check must run right after the request that wrote that row. Two tests concern the caller-IP safe
 * list. One changes the shared configuration and restores it in finally, and the other calls the
 * filter directly with a hand-built context.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using WeldeVik.ActionFilters;
using WeldeVik.Services.DatabaseQueryService;
using Xunit;

namespace WeldeVik.Tests
{
    /// <summary>
    /// Place detail, place by point, the street view page and list usage on the demo rows: 1001 has every detail
    /// section, 1003 is affordable housing, 2001 lies in Dallas, which demo company 1 is not entitled to.
    /// </summary>
    [Collection("Program")]
    public class PlaceDetailTests
    {
        private readonly ProgramFixture _program;

        public PlaceDetailTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Asserts 200 before parsing, so UnknownPlaceIsNotFound calls the client itself to observe
        /// the 404.
        /// </summary>
        private async Task<JObject> GetPlace(string id, bool hasPreflightDashboard = true)
        {
            var response = await _program.Client(_program.Token(hasPreflightDashboard: hasPreflightDashboard)).GetAsync("/api/place/" + id);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Takes the newest row by id. The propertyids array is joined into a comma string, so an
        /// empty array comes back as "", which ListUsageRecordsARow expects.
        /// </summary>
        private DataRow LastUsage()
        {
            return _program.Services.GetRequiredService<IDatabaseQueryService>()
                .ExecuteQueryString("SELECT customerid, reporttemplateid, array_to_string(propertyids, ',') AS ids, reportformat FROM usage_log ORDER BY id DESC LIMIT 1")
                .Rows[0];
        }

        [Fact]
        public async Task DetailHasEverySectionOfAnEntitledPlaceAndRecordsUsage()
        {
            var detail = await GetPlace("1001");

            Assert.Equal("Congress Lofts", (string) detail["place"]["propertyName"]);
            // The first sale carries its cap rate under capRateAnalysis, while the second exposes
            // hasCapRate at its own top level, and each assertion reads it where it is.
            Assert.Equal(new[] { "S1001A", "S1001B" }, detail["previousSales"].Select(s => (string) s["scId"]));
            Assert.Equal(3, detail["previousSales"][0]["contacts"].Count());
            Assert.Equal(new[] { "Lofts Fitness", "Corner Coffee" }, detail["previousSales"][0]["tenants"].Select(t => (string) t["name"]));
            Assert.True((bool) detail["previousSales"][0]["capRateAnalysis"]["hasCapRate"]);
            Assert.False((bool) detail["previousSales"][1]["hasCapRate"]);
            Assert.Equal(new[] { "Studio", "1 Bed", "2 Bed" }, detail["unitMix"].Select(u => (string) u["label"]));
            Assert.Equal("Unit Mix", (string) detail["unitMixMetaData"]["title"]);
            Assert.Equal(3, detail["amenities"].Count());
            Assert.StartsWith("Congress Lofts sits", (string) detail["marketContext"]);
            Assert.Equal("Supply", (string) detail["executiveBriefing"]["story"]["section"][0]["title"]);
            Assert.Equal(3, detail["askingRentChartData"].Count());
            Assert.Equal(6, detail["rentAndVacancyTrendChartData"].Count());
            Assert.Equal(3, detail["taxHistoryChartDataTable"]["rows"].Count());
            // Section ids are compared in order, with preflight first because the token carries
            // the claim.
            Assert.Equal(new[] { "#preflight", "#overview", "#sale-history", "#leasing-activity", "#valuation", "#metro-submarket" },
                detail["sections"].Select(s => (string) s["id"]));

            var usage = LastUsage();
            // The GET recorded usage as a side effect: customer 501, template "102", the viewed id
            // and format "H".
            Assert.Equal(new object[] { 501, "102", "1001", "H" }, usage.ItemArray);
        }

        [Fact]
        public async Task PreflightMonitorComesOnlyWithTheClaim()
        {
            var with = await GetPlace("1001", hasPreflightDashboard: true);
            Assert.True((bool) with["hasPreflightDashboard"]);
            // With the claim the monitor object is filled. Without it, the field is still present
            // but is JSON null, and the preflight section is dropped.
            Assert.Equal("Downtown", (string) with["preflightMarketMonitor"]["submarketName"]);

            var without = await GetPlace("1001", hasPreflightDashboard: false);
            Assert.False((bool) without["hasPreflightDashboard"]);
            Assert.Equal(JTokenType.Null, without["preflightMarketMonitor"].Type);
            Assert.DoesNotContain(without["sections"], s => (string) s["id"] == "#preflight");
        }

        [Fact]
        public async Task AffordablePlaceHasItsHousingColumnsAndUnentitledPlaceOnlyItsRow()
        {
            var affordable = await GetPlace("1003");
            Assert.Equal("800123456", (string) affordable["affPlace"]["hudIdNumber"]);
            Assert.Equal("Floor Plan Details", (string) affordable["unitMixMetaData"]["title"]);

            var unentitled = await GetPlace("2001");
            // An unentitled place still returns its own row, flagged as not entitled, with no
            // sales and with no section other than preflight.
            Assert.False((bool) unentitled["place"]["isEntitled"]);
            Assert.Empty(unentitled["previousSales"]);
            Assert.DoesNotContain(unentitled["sections"], s => (string) s["id"] != "#preflight");
        }

        [Fact]
        public async Task UnknownPlaceIsNotFound()
        {
            // Calls the client directly because GetPlace would assert 200.
            var response = await _program.Client(_program.Token()).GetAsync("/api/place/NOPE");

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }

        [Fact]
        public async Task ByPointMatchesTheParcelElseTheNearestPlaceElseNotFound()
        {
            // No token is sent, because this endpoint is guarded by caller IP, as the next test
            // shows.
            var client = _program.Client();

            // The first point lies inside place 1001's parcel and matches by intersection. The
            // second is inside no parcel and falls back to the nearest place, 1002. The third is
            // far from every demo place and gives 404.
            var parcel = JObject.Parse(await (await client.PostAsync("/api/place/searchByPoint", ProgramFixture.Json(new { Lat = 30.2682, Lng = -97.7452 }))).Content.ReadAsStringAsync());
            Assert.Equal("parcelIntersect", (string) parcel["matchType"]);
            Assert.Equal("1001", (string) parcel["placeDetail"]["place"]["id"]);

            var nearest = JObject.Parse(await (await client.PostAsync("/api/place/searchByPoint", ProgramFixture.Json(new { Lat = 30.2705, Lng = -97.7420 }))).Content.ReadAsStringAsync());
            Assert.Equal("nearestNeighbor", (string) nearest["matchType"]);
            Assert.Equal("1002", (string) nearest["placeDetail"]["place"]["id"]);

            var none = await client.PostAsync("/api/place/searchByPoint", ProgramFixture.Json(new { Lat = 31.0, Lng = -99.0 }));
            Assert.Equal(HttpStatusCode.NotFound, none.StatusCode);
        }

        [Fact]
        public async Task ByPointRefusesCallersOutsideTheSafeList()
        {
            var configuration = _program.Services.GetRequiredService<IConfiguration>();
            // The configuration is the running program's own instance, so the original value is
            // restored in finally to keep other tests in the collection working.
            string safeList = configuration["ApiSafeList"];
            try
            {
                // The list is narrowed to one address the test client does not come from, so the
                // filter treats the caller as outside it.
                configuration["ApiSafeList"] = "192.0.2.10";
                var response = await _program.Client().PostAsync("/api/place/searchByPoint", ProgramFixture.Json(new { Lat = 30.268, Lng = -97.745 }));
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            }
            finally
            {
                configuration["ApiSafeList"] = safeList;
            }
        }

        [Fact]
        public void ByPointAcceptsASafeListedIPv4CallerSeenThroughADualStackListener()
        {
            var httpContext = new DefaultHttpContext();
            // An IPv4-mapped IPv6 loopback address, the form in which a dual-stack listener
            // reports an IPv4 caller.
            httpContext.Connection.RemoteIpAddress = IPAddress.Parse("::ffff:127.0.0.1");
            // Filters, action arguments and controller play no part in the IP check, hence the
            // empty collections and the null.
            var context = new ActionExecutingContext(new ActionContext(httpContext, new RouteData(), new ActionDescriptor()),
                new List<IFilterMetadata>(), new Dictionary<string, object>(), null);

            new ClientIpCheckFilter(NullLogger<ClientIpCheckFilter>.Instance, _program.Services.GetRequiredService<IConfiguration>()).OnActionExecuting(context);

            // A null Result means the filter let the action run instead of short-circuiting it.
            Assert.Null(context.Result);
        }

        [Fact]
        public async Task StreetViewPageShowsThePlacesImage()
        {
            var page = await _program.Client().GetStringAsync("/streetView/1001");

            // Only the start of the image URL is matched, up to the place's location; "&amp;" is
            // how the page encodes "&" inside the attribute.
            Assert.Matches("<img src=\"[^\"]*/maps/api/streetview\\?source=outdoor&amp;size=540x360&amp;location=30.2679,-97.7452", page);
        }

        [Fact]
        public async Task ListUsageRecordsARow()
        {
            // List usage carries no ids, so the logged row has an empty id column and template
            // "101" instead of the detail view's "102".
            var response = await _program.Client(_program.Token()).GetAsync("/logListUsage/");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // This must run right after the request because LastUsage reads only the newest row.
            Assert.Equal(new object[] { 501, "101", "", "H" }, LastUsage().ItemArray);
        }
    }
}
