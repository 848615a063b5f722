/*
 * Exercises the spreadsheet endpoints end to end. Each test posts JSON through the shared program
 * fixture's HTTP client, opens the returned bytes as a workbook, and reads cells by row and
 * column. ReportRequest builds the report body with the default data dictionary taken from the
 * fixture's service container, so the columns under test follow whatever that service returns. The
 * report tests send a token, while the chart export is called without one. The last two tests
 * check the exact plain-text error bodies for a refused multi-place download and for an unknown
 * format.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using OfficeOpenXml;
using WeldeVik.Services.DataDictionaryService;
using Xunit;

namespace WeldeVik.Tests
{
    /// <summary>
    /// The Excel report and the chart export, read back with EPPlus.
    /// </summary>
    [Collection("Program")]
    public class ExcelTests
    {
        /// <summary>
        /// Injected by the "Program" collection, so the running program and its database are the
        /// same ones the other test classes in that collection use.
        /// </summary>
        private readonly ProgramFixture _program;

        public ExcelTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Builds the anonymous body that is serialised as the report request, where format is the
        /// one-letter report code and ids are the places wanted. The sector map ticks three sectors
        /// and leaves the fourth false, which the summary tab lists back as "Apartment, Office,
        /// Retail". The year-built range has only a low end, so it prints as "1980 - ".
        /// </summary>
        private object ReportRequest(string format, params string[] ids)
        {
            return new
            {
                ReportFormat = format,
                Ids = ids,
                DataDictionary = _program.Services.GetRequiredService<IDataDictionaryService>().GetDefaultDataDictionary(),
                PlaceSuggestionDetail = new { Description = "Austin, TX" },
                UserFilters = new
                {
                    PrimaryUserFilters = new { YearBuiltLow = "1980", SectorId = new Dictionary<string, bool> { { "Apt", true }, { "Off", true }, { "Ret", true }, { "Ind", false } } }
                }
            };
        }

        /// <summary>
        /// Wraps the bytes in a MemoryStream so EPPlus reads the package without a file; callers
        /// dispose the package through their using declarations.
        /// </summary>
        private static ExcelPackage Workbook(byte[] bytes)
        {
            return new ExcelPackage(new MemoryStream(bytes));
        }

        [Fact]
        public async Task ReportWorkbookHasThePlaceListTheSummaryAndTheAboutTab()
        {
            // Format "x" yields a workbook here, whereas "p" gives a PDF and "w" is refused in
            // UnsupportedFormatIsABadRequest.
            var response = await _program.Client(_program.Token()).PostAsync("/report/", ProgramFixture.Json(ReportRequest("x", "1001", "1002", "1004")));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            using var workbook = Workbook(await response.Content.ReadAsByteArrayAsync());

            // The tab names are compared in order, so adding or reordering worksheets fails this
            // assertion.
            Assert.Equal(new[] { "Property List", "Property Summary", "About Dalberex" }, workbook.Workbook.Worksheets.Select(w => w.Name));

            var list = workbook.Workbook.Worksheets["Property List"];
            // Row 3 holds the captions and data starts on row 4; reading 16 captions lets IndexOf
            // find later columns by name instead of by fixed position.
            var header = Enumerable.Range(1, 16).Select(c => list.Cells[3, c].Text).ToList();
            Assert.Equal("Property Name", header[0]);
            Assert.Equal("Asking Rent Per Unit", header[12]);
            // One data row follows per requested id, starting directly under the caption row.
            Assert.Equal(new[] { "Congress Lofts", "Lavaca Tower", "Wells Branch Center" }, Enumerable.Range(4, 3).Select(r => list.Cells[r, 1].Text));
            // IndexOf gives a 0-based list position and EPPlus columns are 1-based, hence the +1;
            // a missing caption would yield column 0.
            int vacancy = header.IndexOf("Vacancy") + 1, saleDate = header.IndexOf("Sale Date") + 1;
            Assert.Equal("5.2%", list.Cells[4, vacancy].Text);
            // Value is read rather than Text because the cell holds a numeric Excel date serial;
            // the number format checked next is what displays it as a date.
            Assert.Equal(45457, System.Convert.ToInt32(list.Cells[4, saleDate].Value));
            Assert.Equal("mm/dd/yyyy", list.Cells[4, saleDate].Style.Numberformat.Format);

            var summary = workbook.Workbook.Worksheets["Property Summary"];
            // Flattens each of rows 3 to 27 to "A|B", so an empty cell leaves its side of the bar
            // blank and a blank spacer row becomes "|".
            var rows = Enumerable.Range(3, 25).Select(r => summary.Cells[r, 1].Text + "|" + summary.Cells[r, 2].Text).ToList();
            Assert.Equal(new[] { "Search Parameters|", "Address Search|Austin, TX", "Year Built|1980 - ", "Sector|Apartment, Office, Retail", "|" }, rows.Take(5));
            Assert.Equal(new[] { "Sector|Property Count", "Apartment|1", "Office|1", "Retail|1" }, rows.Skip(5).Take(4));
            // Locates the row whose label is "Year Built" and whose first value is 1989, then
            // steps three rows down; this offset depends on the summary layout below that row.
            int yearBuilt = rows.IndexOf("Year Built|1989") + 3;
            Assert.Equal(new[] { "1989", "1998", "1998", "2008" }, Enumerable.Range(2, 4).Select(c => summary.Cells[yearBuilt, c].Text));

            // Only the opening words of the about text, on row 3 of that tab, are checked.
            Assert.StartsWith("Dalberex provides", workbook.Workbook.Worksheets["About Dalberex"].Cells[3, 1].Text);
        }

        [Fact]
        public async Task ChartExportWritesTheTitleAndFormattedColumns()
        {
            // Each column's Format names a formatter applied on export, while a null Format leaves
            // the year as a plain number.
            var chart = new
            {
                FileName = "DalberexSalesTrend.xlsx",
                TabName = "Valuation",
                ChartTitle = "Sale Price Trend",
                Columns = new[] { new { Label = "Year", Format = (string) null }, new { Label = "Transaction Volume", Format = "getDollarRounded" }, new { Label = "Cap Rate", Format = "calcPercentToOneDecimal" } },
                Rows = new[] { new object[] { 2023, 3300000000m, 0.052m }, new object[] { 2024, 3600000000m, 0.053m } }
            };
            // The export is called without a token.
            var response = await _program.Client().PostAsync("/api/chart/export", ProgramFixture.Json(chart));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The download name is taken from the request's FileName and returned in the
            // Content-Disposition header.
            Assert.Equal("DalberexSalesTrend.xlsx", response.Content.Headers.ContentDisposition.FileName);
            using var workbook = Workbook(await response.Content.ReadAsByteArrayAsync());

            var sheet = workbook.Workbook.Worksheets["Valuation"];
            // Layout is title on row 3, captions on row 5 and data from row 6, so the second data
            // row (2024) sits on row 7.
            Assert.Equal("Sale Price Trend", sheet.Cells[3, 1].Text);
            Assert.Equal(new[] { "Year", "Transaction Volume", "Cap Rate" }, Enumerable.Range(1, 3).Select(c => sheet.Cells[5, c].Text));
            // Worked formats: 3600000000 through getDollarRounded shows as "$3,600,000,000", and
            // 0.053 through calcPercentToOneDecimal shows as "5.3%".
            Assert.Equal(new[] { "2024", "$3,600,000,000", "5.3%" }, Enumerable.Range(1, 3).Select(c => sheet.Cells[7, c].Text));
            // The chart export also appends the same about tab that the report has.
            Assert.NotNull(workbook.Workbook.Worksheets["About Dalberex"]);
        }

        [Fact]
        public async Task SeveralPlacesWithoutListDownloadAreRefused()
        {
            // The token turns off list-view download, and two ids make this a multi-place
            // download.
            var client = _program.Client(_program.Token(allowListViewDownload: false));

            var response = await client.PostAsync("/report/", ProgramFixture.Json(ReportRequest("p", "1001", "1002")));

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            // The refusal comes back as a plain-text body, which is compared exactly.
            Assert.Equal("You are not entitled to this download. Please contact Customer Service.", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task UnsupportedFormatIsABadRequest()
        {
            // "w" is a format code the report endpoint does not accept.
            var response = await _program.Client(_program.Token()).PostAsync("/report/", ProgramFixture.Json(ReportRequest("w", "1001")));

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("Unsupported report format", await response.Content.ReadAsStringAsync());
        }
    }
}
