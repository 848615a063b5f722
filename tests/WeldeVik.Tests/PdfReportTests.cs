/*
 * Checks the PDF report by posting format "p" with a tree of sections, then scanning the returned
 * bytes as Latin-1 text for "(line) Tj" strings. Presence, absence and order of headings are all
 * counted from the raw PDF. Pdf sets the preflight-dashboard claim in the token, which decides
 * whether a ticked preflight section is printed. Section builds nested ticked or unticked entries,
 * and an empty section list gives the default set. One test skips HTTP entirely and builds a
 * static map URL directly from many polygon parts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WeldeVik.Models;
using WeldeVik.Models.GoogleMapImage;
using Xunit;

namespace WeldeVik.Tests
{
    /// <summary>
    /// The PDF report through the chart export and RML-to-PDF stand-ins (stubs/chart_server.py,
    /// stubs/rml2pdf_server.py). The stand-in writes the PDF uncompressed, so each line of text appears in it as a
    /// "(text) Tj" string.
    /// </summary>
    [Collection("Program")]
    public class PdfReportTests
    {
        private readonly ProgramFixture _program;

        public PdfReportTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Latin-1 maps every byte to one char, so binary streams decode without error and string
        /// indexes equal byte offsets, which the ordering test relies on.
        /// </summary>
        private async Task<string> Pdf(object[] sections, bool hasPreflightDashboard = true, params string[] ids)
        {
            var request = new { ReportFormat = "p", Ids = ids, PlaceSuggestionDetail = new { Description = "Austin, TX, USA" }, Sections = sections };
            var response = await _program.Client(_program.Token(hasPreflightDashboard: hasPreflightDashboard)).PostAsync("/report/", ProgramFixture.Json(request));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
            string pdf = Encoding.Latin1.GetString(await response.Content.ReadAsByteArrayAsync());
            Assert.StartsWith("%PDF-", pdf);
            return pdf;
        }

        private static int Count(string pdf, string line)
        {
            // Escaping keeps the literal brackets from acting as a regex group. Because the match
            // includes the brackets, "Valuation" is not counted inside a longer line.
            return Regex.Matches(pdf, Regex.Escape("(" + line + ") Tj")).Count;
        }

        /// <summary>
        /// Mirrors one node of the request's section tree: an id such as "#overview", whether it is
        /// ticked, and its child sections.
        /// </summary>
        private static object Section(string id, bool isChecked = true, params object[] sections)
        {
            return new { Id = id, Checked = isChecked, Sections = sections };
        }

        [Fact]
        public async Task OnePlaceGivesItsInformationAndTheDefaultSections()
        {
            // No sections are sent, so the report falls back to its defaults, and a single place
            // means no summary page is printed.
            var pdf = await Pdf(new object[0], true, "1001");

            Assert.Equal(1, Count(pdf, "Congress Lofts - Apartment"));
            Assert.Equal(1, Count(pdf, "Property Information"));
            foreach (var heading in new[] { "Overview", "Sales History", "Leasing Activity", "Valuation", "Metro/Submarket Executive Briefing", "Metro/Submarket Trend Charts" })
            {
                Assert.Equal(1, Count(pdf, heading));
            }
            Assert.Equal(1, Count(pdf, "Sale of 06/14/2024"));
            Assert.Equal(0, Count(pdf, "Property Summary"));
            // Even with the claim in the token, the default sections leave preflight out.
            Assert.Equal(0, Count(pdf, "Preflight"));
        }

        [Fact]
        public async Task SeveralPlacesAddTheSummaryPageAndFollowTheRequestsOrder()
        {
            // Ids are sent out of numeric order to show that the pages keep the request's order.
            var pdf = await Pdf(new[] { Section("#overview") }, true, "1004", "1001", "1003", "1002");

            Assert.Equal(1, Count(pdf, "Property Summary"));
            Assert.Equal(1, Count(pdf, "Properties by Sector"));
            Assert.Equal(1, Count(pdf, "Parmer Commons - Affordable Housing"));
            // This is the same number PlaceDetailTests reads from place 1003's affordable-housing
            // fields, printed on that place's page.
            Assert.Equal(1, Count(pdf, "800123456"));
            var names = new[] { "Wells Branch Center - Retail", "Congress Lofts - Apartment", "Parmer Commons - Affordable Housing", "Lavaca Tower - Office" };
            // IndexOf returns -1 for a name that is missing, which would also fail the summary
            // check on the next line.
            var positions = names.Select(name => pdf.IndexOf("(" + name + ") Tj")).ToList();
            Assert.True(positions[0] > pdf.IndexOf("(Property Summary) Tj"));
            // The positions must already be ascending, so the pages appear in the 1004, 1001,
            // 1003, 1002 request order.
            Assert.Equal(positions.OrderBy(position => position), positions);
        }

        [Fact]
        public void MapOfManySmallPartsKeepsEachPartsFirstPointWhenItCannotGetShorter()
        {
            // Builds 500 parts of three points each, with the first point's longitude shifted by
            // 0.001 per part. For example, part 0 starts at 30.0,-97.7 and part 499 starts at
            // 30.0,-97.201, so every part starts at a distinct point.
            var parts = Enumerable.Range(0, 500).Select(i => new List<PointDto> { new PointDto(30.0, -97.7 + i / 1000.0), new PointDto(30.1, -97.6), new PointDto(30.2, -97.5) }).ToList();

            string url = new StaticMapDto(null, parts).ImageUrl;

            // Each part keeps its own path parameter even though the URL is very long.
            Assert.Equal(500, Regex.Matches(url, "&path=").Count);
            // Only each part's first point is written as "30,-9…", since the other two points
            // begin "30.1" and "30.2". A count of 500 therefore shows that no part lost its first
            // point.
            Assert.Equal(500, Regex.Matches(url, "30,-9").Count);
            // The URL is still signed at this length.
            Assert.Contains("&signature=", url);
        }

        [Fact]
        public async Task AllSalesGiveOneBlockPerSale()
        {
            // The parent is ticked, with "most recent sale" unticked and "all sales" ticked, so
            // both of place 1001's sales are printed.
            var allSales = Section("#sale-history", true, Section("#most-recent-sale", false), Section("#all-sales"));

            var pdf = await Pdf(new[] { allSales }, true, "1001");

            Assert.Equal(1, Count(pdf, "Sales History"));
            Assert.Equal(1, Count(pdf, "Sale of 06/14/2024"));
            Assert.Equal(1, Count(pdf, "Sale of 08/01/2019"));
        }

        [Fact]
        public async Task PreflightSectionComesOnlyWithTheClaim()
        {
            var sections = new[] { Section("#preflight"), Section("#overview") };

            // Sends the same ticked sections twice, once with the claim and once without.
            Assert.Equal(1, Count(await Pdf(sections, true, "1001"), "Market Monitor: Downtown, Austin"));
            // Without the claim the ticked preflight section is silently dropped, while the
            // request itself still succeeds.
            Assert.Equal(0, Count(await Pdf(sections, false, "1001"), "Preflight"));
        }

        [Fact]
        public async Task UncheckedSectionIsLeftOut()
        {
            // Valuation is sent unticked, so its heading is absent while the ticked overview
            // remains.
            var pdf = await Pdf(new[] { Section("#overview"), Section("#valuation", false) }, true, "1001");

            Assert.Equal(1, Count(pdf, "Overview"));
            Assert.Equal(0, Count(pdf, "Valuation"));
        }
    }
}
