/*
 * Builds property reports in two forms: a PDF made by rendering DotLiquid RML templates and
 * passing the result to an RML-to-PDF service, and an Excel workbook written with EPPlus. GetPdf
 * loads place details, may add a multi-property summary first, then builds one report per place in
 * parallel. Each place's sections are picked from the request's checked section ids and the
 * sections that place offers. Each section helper puts images or charts into the place's hash and
 * calls GetSectionRml, which renders subsection templates and then a layout. GetXls queries places
 * by id and writes list, summary and about tabs, each topped by a logo. The constructor registers
 * the types, naming convention and filters the templates read.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WeldeVik.Util;
using WeldeVik.Models;
using WeldeVik.Models.ChartDataTable;
using WeldeVik.Models.PlaceSuggestion;
using WeldeVik.Models.DataDictionary;
using WeldeVik.Models.ExecutiveBriefing;
using WeldeVik.Models.Place;
using WeldeVik.Models.Rml2PdfService;
using WeldeVik.Models.Sale;
using WeldeVik.Models.UnitMix;
using WeldeVik.Models.UserFilters;

using System.Drawing.Imaging;
using DotLiquid;
using DotLiquid.NamingConventions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;

using WeldeVik.Services.ChartService;
using WeldeVik.Services.DatabaseQueryService;
using WeldeVik.Services.LiquidService;
using WeldeVik.Services.PlaceService;
using WeldeVik.Services.ReportService;
using WeldeVik.Services.Rml2PdfService;
using WeldeVik.Services.ShapeService;

using Newtonsoft.Json;

namespace WeldeVik.Services.ReportService
{
    public class ReportService : IReportService
    {
        private readonly IChartCacheService _chartCacheService;
        private readonly IRml2PdfService _rml2PdfService;
        private readonly IPlaceService _placeService;
        private readonly IDatabaseQueryService _databaseQueryService;
        private readonly IConfiguration _configuration;
        private readonly ILiquidService _liquidService;
        private readonly ILogger _logger;
        private readonly IShapeCacheService _shapeCacheService;
        
        /// <summary>
        /// Read once, when the type is first initialized, from a path relative to the process
        /// working directory. If the file is missing, the type initializer throws and the class
        /// cannot be used.
        /// </summary>
        private static readonly string SectionHeaderTemplateString = File.ReadAllText("./Rml/SharedElements/sectionHeader.rml");
        /// <summary>
        /// Parsed once and shared by every section header render in GetReportSummaryRml and
        /// GetSectionRml, including renders from the parallel per-place loop.
        /// </summary>
        private static readonly Template SectionHeaderTemplate = Template.Parse(SectionHeaderTemplateString);
        /// <summary>
        /// Fill color of every header row drawn by StyleHeaderRow.
        /// </summary>
        public Color DeepBlueColor = ColorTranslator.FromHtml("#002060");

        public ReportService(
            IRml2PdfService rml2PdfService,
            IChartCacheService chartCacheService,
            IPlaceService placeService,
            IDatabaseQueryService databaseQueryService,
            IConfiguration configuration,
            ILiquidService liquidService,
            ILogger<ReportService> logger,
            IShapeCacheService shapeCacheService)
        {
            // Stores the injected services; every report path below reaches the data, chart,
            // template and PDF layers only through these fields.
            _rml2PdfService = rml2PdfService;
            _chartCacheService = chartCacheService;
            _placeService = placeService;
            _databaseQueryService = databaseQueryService;
            _configuration = configuration;
            _liquidService = liquidService;
            _logger = logger;
            _shapeCacheService = shapeCacheService;

            //  It is important that we register any object that is ever going to be passed through liquid parameters.  That means anything coming from our API, even if it's just an object that is then propagated down
            DotLiquid.Template.RegisterSafeType(typeof(PlaceDto), (typeof(PlaceDto).GetProperties().Select(x => x.Name).ToArray()));
            // Each call exposes only the listed public property names of that type to templates.
            // These are DotLiquid's static, process-wide settings, so they are applied again each
            // time an instance is constructed.
            DotLiquid.Template.RegisterSafeType(typeof(SaleDto), (typeof(SaleDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(UnitMixMetaDataDto), (typeof(UnitMixMetaDataDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(UnitMixDto), (typeof(UnitMixDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(TableColumnDto), (typeof(TableColumnDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(ContactDto), (typeof(ContactDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(TenantDto), (typeof(TenantDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(CapRateAnalysisDto), (typeof(CapRateAnalysisDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(ReportSummaryDto), (typeof(ReportSummaryDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(FieldStatistics), (typeof(FieldStatistics).GetProperties().Select(x => x.Name).ToArray()));
            // The two KeyValuePair registrations let templates loop over dictionaries such as the
            // summary's field statistics and search parameters and read Key and Value.
            DotLiquid.Template.RegisterSafeType(typeof(KeyValuePair<string, FieldStatistics>), (typeof(KeyValuePair<string, FieldStatistics>).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(KeyValuePair<string, string>), (typeof(KeyValuePair<string, string>).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(PropertyPdfReportDto), (typeof(PropertyPdfReportDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(PlaceSuggestionDetailDto), (typeof(PlaceSuggestionDetailDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(DataDictionaryDto), (typeof(DataDictionaryDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(AmenityDto), (typeof(AmenityDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(WeldeVik.Models.Place.AffPlaceDto), (typeof(WeldeVik.Models.Place.AffPlaceDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(PrimaryUserFiltersDto.SizeTypes), (typeof(PrimaryUserFiltersDto.SizeTypes).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(ExecutiveBriefingDto), (typeof(ExecutiveBriefingDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(Story), (typeof(Story).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(Section), (typeof(Section).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(Highlights), (typeof(Highlights).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(Rent), (typeof(Rent).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(Vac), (typeof(Vac).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(Bullets), (typeof(Bullets).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(ChartDataTableDto), (typeof(ChartDataTableDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(ChartDataTableColumnDto), (typeof(ChartDataTableColumnDto).GetProperties().Select(x => x.Name).ToArray()));
            DotLiquid.Template.RegisterSafeType(typeof(PreflightMarketMonitorDto), (typeof(PreflightMarketMonitorDto).GetProperties().Select(x => x.Name).ToArray()));
            // object has no public properties, so this registration lists no members.
            DotLiquid.Template.RegisterSafeType(typeof(object), (typeof(object).GetProperties().Select(x => x.Name).ToArray()));
            
            //  Naming convention is needed by liquid. DotLiquid by default lower cases and uses '_' as a delimiter. C# convention in this case pascal case.
            DotLiquid.Template.NamingConvention = new CSharpNamingConvention();
            
            // Makes the methods of LiquidFilters available as filters in every template. The same
            // class's FormatSaleStatus and YesNoFormat are also called directly by the Excel list
            // tab.
            DotLiquid.Template.RegisterFilter(typeof(LiquidFilters));
        }

        /// <summary>
        /// Reads four arrow images from the Assets folder and base64-encodes them, keyed by name,
        /// so templates can embed them inline. The files are read from disk on every GetPdf call.
        /// </summary>
        private static DotLiquid.Hash GetReportIcons()
        {
            string arrowUpRed = Convert.ToBase64String(File.ReadAllBytes($".{Path.DirectorySeparatorChar}Assets{Path.DirectorySeparatorChar}arrow-up-red.png"));
            string arrowUpGreen = Convert.ToBase64String(File.ReadAllBytes($".{Path.DirectorySeparatorChar}Assets{Path.DirectorySeparatorChar}arrow-up-green.png"));
            string arrowDownRed = Convert.ToBase64String(File.ReadAllBytes($".{Path.DirectorySeparatorChar}Assets{Path.DirectorySeparatorChar}arrow-down-red.png"));
            string arrowDownGreen = Convert.ToBase64String(File.ReadAllBytes($".{Path.DirectorySeparatorChar}Assets{Path.DirectorySeparatorChar}arrow-down-green.png"));

            Hash reportIconsHash = new Hash()
            {
                { "arrowUpRed", arrowUpRed },
                {"arrowUpGreen", arrowUpGreen },
                {"arrowDownRed", arrowDownRed },
                {"arrowDownGreen", arrowDownGreen }
            };
            return reportIconsHash;
        }
        /// <summary>
        /// Produces the PDF bytes for the requested place ids. An optional summary report comes
        /// first, then one report per place in request order. All reports are rendered through
        /// sectionWrapper.rml and converted with the RML-to-PDF service.
        /// </summary>
        public byte[] GetPdf(ReportRequestDto reportRequest, int customerId, string logoPath, string customText, int companyId, bool hasPreflightDashboard)
        {
            _logger.LogTrace("Entering: {@CurrentMethod}", this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name);
            //  Get place info 
            List<PlaceDetailDto> placeDetailList = _placeService.GetPlaceDetails(reportRequest.Ids, companyId, hasPreflightDashboard);
            // The place pool is built from the bare PlaceDto of each detail. It is used only by
            // the multi-property summary below.
            List<PlaceDto> placeList = placeDetailList.Select(pl => pl.Place).ToList();
            PlacePoolDto placePool =  _placeService.GetPlacePool(reportRequest.UserFilters, placeList);
            
            //  Setup pdf report and rml hash parameters
            List<PropertyPdfReportDto> propertyPdfReportList = new List<PropertyPdfReportDto>();
  
            //  For multi-prop, generate a report summary rml file and add it to the pdf
            if (reportRequest.Ids.Count > 1)
            {
                // The summary report holds one RML string and takes the first slot of the list,
                // ahead of every place report.
                PropertyPdfReportDto propertyReportSummaryPdfReport = new PropertyPdfReportDto();
                Hash reportSummaryParameters = new Hash();

                var reportSummary = GetReportSummary(placePool, reportRequest.UserFilters, reportRequest.PlaceSuggestionDetail, reportRequest.DataDictionary, _configuration);
                // The summary's properties are merged first and the data dictionary's after, so
                // when both expose the same property name the dictionary's value is the one the
                // template sees.
                reportSummaryParameters.Merge(Hash.FromAnonymousObject(reportSummary));
                reportSummaryParameters.Merge(Hash.FromAnonymousObject(reportRequest.DataDictionary));
                
                propertyReportSummaryPdfReport.Rml.Add(GetReportSummaryRml(reportSummaryParameters));
                propertyPdfReportList.Add(propertyReportSummaryPdfReport);
            }
            
            // Built once and merged into each place's hash. The loop only reads it.
            Hash reportIconsParameters = GetReportIcons();
            
            //  PropertyPdfReportDto that will hold the rml strings for each sub report
            //  Each place's report takes its own slot, so the PDF keeps the request's order
            PropertyPdfReportDto[] placePdfReports = new PropertyPdfReportDto[placeDetailList.Count];
            // The three-argument overload passes the zero-based position of each item, which picks
            // the array slot that place's report is written to.
            Parallel.ForEach(placeDetailList, (placeDetailDto, loopState, placeIndex) =>
            {
                // Each iteration builds its own hash and report object, so hash keys written by
                // one place's section helpers never reach another place.
                _logger.LogDebug("Starting rml on " + placeDetailDto.Place.Id);
                //  Create the local parameters hash for this specific property and add basic info to it
                Hash parameters = new Hash();
                parameters.Merge(reportIconsParameters);
                PropertyPdfReportDto propertyPdfReport = new PropertyPdfReportDto();
                
                string propertyNameAndSector = placeDetailDto.Place.Sector;
                // Example: PropertyName "Oak Plaza" with Sector "Office" gives "Oak Plaza -
                // Office"; an empty PropertyName leaves just "Office".
                if (placeDetailDto.Place.PropertyName.Length > 0)
                {
                    propertyNameAndSector = placeDetailDto.Place.PropertyName + " - " + propertyNameAndSector;
                }
                
                string streetAddress = placeDetailDto.Place.StreetAddress + ", " + placeDetailDto.Place.City + ", " + placeDetailDto.Place.State + " " + placeDetailDto.Place.Zip;
                string parcelNumber = "Parcel " + placeDetailDto.Place.ParcelNumber;
                
                propertyPdfReport.PropertyNameAndSector = propertyNameAndSector;
                propertyPdfReport.StreetAddress = streetAddress;
                propertyPdfReport.Parcel = parcelNumber;
                
                // Exposes every PlaceDetailDto property by name. The section helpers rely on this
                // for keys such as "Place", "PreviousSales" and the Has… flags.
                parameters.Merge(Hash.FromAnonymousObject(placeDetailDto));
                
                //  Generate pdf rml for the different property sections for this property - start with place information
                if (reportRequest.Sections.Any(s => s.Id == "#preflight"))
                {
                    if (reportRequest.Sections.Find(s => s.Id == "#preflight").Checked)
                    {
                        if (placeDetailDto.Sections.Any(s => s.Id == "#preflight"))
                        {
                            // A section is rendered only when three things hold: the request lists
                            // it, the request has it checked, and the place's own Sections list
                            // contains the same id. Every block below follows the same three
                            // checks.
                            propertyPdfReport.Rml.Add(GetPreflightRml(parameters));
                            if (placeDetailDto.HasExecutiveBriefing)
                            {
                                // When the place has an executive briefing, it is added straight
                                // after the preflight dashboard. This happens whatever the
                                // metro-submarket option further down is set to.
                                propertyPdfReport.Rml.Add(GetMetroSubmarketEbRml(parameters));
                            }
                        }
                    }
                }

                //  Don't include place info if this is the only section, and it's preflight dashboard
                if (!reportRequest.Sections.Any(s => s.Id == "#preflight")
                    || !reportRequest.Sections.Find(s => s.Id == "#preflight").Checked
                    || !placeDetailDto.Sections.Any(s => s.Id == "#preflight")
                    || reportRequest.Sections.Where(s => s.Checked).ToList().Count != 1)
                {
                    // Place info is skipped only when all of these hold: preflight is listed and
                    // checked, the place supports it, and it is the only checked section. Any
                    // other mix renders the place info page here, after preflight and before the
                    // other sections.
                    propertyPdfReport.Rml.Add(GetPlaceInfoRml(parameters));
                }
                
                if (reportRequest.Sections.Any(s => s.Id == "#overview"))
                {
                    if (reportRequest.Sections.Find(s => s.Id == "#overview").Checked)
                    {
                        if (placeDetailDto.Sections.Any(s => s.Id == "#overview"))
                        {
                            propertyPdfReport.Rml.Add(GetOverviewRml(parameters));
                        }
                    }
                }
                
                if (reportRequest.Sections.Any(s => s.Id == "#sale-history"))
                {
                    if (reportRequest.Sections.Find(s => s.Id == "#sale-history").Checked)
                    {
                        if (placeDetailDto.Sections.Any(s => s.Id == "#sale-history"))
                        {
                            // When the request gives no sub-options, or "most recent sale" is
                            // checked, only the sale at index 0 is rendered. That sale carries the
                            // "Sales History" header.
                            if (reportRequest.Sections.Find(s => s.Id == "#sale-history").Sections.Count == 0 ||
                                reportRequest.Sections.Find(s => s.Id == "#sale-history").Sections.Find(ss => ss.Id == "#most-recent-sale").Checked)
                            {
                                parameters["PreviousSalesIndex"] = 0;
                                propertyPdfReport.Rml.Add(GetSalesHistoryRml(parameters));
                            }
                            else if (reportRequest.Sections.Find(s => s.Id == "#sale-history").Sections.Find(ss => ss.Id == "#all-sales").Checked)
                            {
                                // With "all sales" checked, one block is rendered per previous
                                // sale. Example: three sales give indices 0, 1 and 2, and only
                                // index 0 gets the header and the recent-sales subsection. No
                                // sales at all renders nothing.
                                for (int i = 0; i < placeDetailDto.PreviousSales.Count; i++)
                                {
                                    parameters["PreviousSalesIndex"] = i;
                                    propertyPdfReport.Rml.Add(GetSalesHistoryRml(parameters));
                                }
                            }
                        }
                    }
                }
                
                if (reportRequest.Sections.Any(s => s.Id == "#leasing-activity"))
                {
                    if (reportRequest.Sections.Find(s => s.Id == "#leasing-activity").Checked)
                    {
                        if (placeDetailDto.Sections.Any(s => s.Id == "#leasing-activity"))
                        {
                            propertyPdfReport.Rml.Add(GetLeasingActivityRml(parameters));
                        }
                    }
                }
                
                if (reportRequest.Sections.Any(s => s.Id == "#valuation"))
                {
                    if (reportRequest.Sections.Find(s => s.Id == "#valuation").Checked)
                    {
                        if (placeDetailDto.Sections.Any(s => s.Id == "#valuation"))
                        {
                            propertyPdfReport.Rml.Add(GetValuationRml(parameters));
                        }
                    }
                }

                if (reportRequest.Sections.Any(s => s.Id == "#metro-submarket"))
                {
                    if (reportRequest.Sections.Find(s => s.Id == "#metro-submarket").Checked)
                    {
                        if (placeDetailDto.Sections.Any(s => s.Id == "#metro-submarket"))
                        {
                            // Both metro/submarket sub-options are checked separately, so either
                            // one, both or neither can be rendered.
                            if (reportRequest.Sections.Find(s => s.Id == "#metro-submarket").Sections.Any(ss => ss.Id == "#executive-briefing"))
                            {
                                if (reportRequest.Sections.Find(s => s.Id == "#metro-submarket").Sections.Find(ss => ss.Id == "#executive-briefing").Checked)
                                {
                                    if (placeDetailDto.HasExecutiveBriefing)
                                    {
                                        propertyPdfReport.Rml.Add(GetMetroSubmarketEbRml(parameters));
                                    }
                                }
                            }

                            if (reportRequest.Sections.Find(s => s.Id == "#metro-submarket").Sections.Any(ss => ss.Id == "#trend-charts"))
                            {
                                if (reportRequest.Sections.Find(s => s.Id == "#metro-submarket").Sections.Find(ss => ss.Id == "#trend-charts").Checked)
                                {
                                    propertyPdfReport.Rml.Add(GetMetroSubmarketTrendChartsRml(parameters));
                                }
                            }
                        }
                    }
                }

                // Writing to a slot by index, instead of adding to a shared list, keeps each
                // thread writing its own slot.
                placePdfReports[placeIndex] = propertyPdfReport;
                _logger.LogDebug("Finish rml on " + placeDetailDto.Place.Id);
            });
            // Runs only after Parallel.ForEach returns, which is once every iteration has
            // finished, so every slot is filled.
            propertyPdfReportList.AddRange(placePdfReports);
            
            // Replaces only the first comma with a line break. Example: "Office, Dallas, TX"
            // becomes "Office<br /> Dallas, TX".
            var placeSuggestionDescription = new Regex(Regex.Escape(",")).Replace(reportRequest.PlaceSuggestionDetail.Description, "<br />", 1);
            // Values shared by the whole document and read by the wrapper template. year comes
            // from the server clock at render time.
            Hash reportParameters =  new DotLiquid.Hash()
            {
                {"customerId", customerId.ToString()},
                {"logoPath", logoPath },
                {"customText", customText },
                {"year", DateTime.Now.Year.ToString() },
                {"placeSuggestionDescription", placeSuggestionDescription}
            };
            reportParameters["PropertyPdfReportList"] = propertyPdfReportList;
            // The wrapper renders the complete RML document from the list of per-report RML
            // strings.
            var rml = _liquidService.ReadParseRenderTemplate("./Rml/sectionWrapper.rml", reportParameters);
            var pdf = _rml2PdfService.Rml2Pdf(rml);

            _logger.LogTrace("Exiting: {@CurrentMethod}", this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name);
            return pdf;
        }

        /// <summary>
        /// Builds a three-tab workbook for the requested ids. Unlike GetPdf, it loads places with
        /// its own SQL query instead of through the place service's detail lookup.
        /// </summary>
        public byte[] GetXls(ReportRequestDto reportRequest, int companyId)
        {
            Hash hash = Hash.FromAnonymousObject( new {
                    ids = (reportRequest.Ids)
                });
            // The template id comes from configuration, and together with the company id it feeds
            // the entitlements template rendered on the next line. These keys must be set before
            // that render.
            hash["reportTemplateId"] = _configuration["placeSearchDetailsReportTemplateId"];
            hash["companyId"] = companyId;
            hash.Add("entitlementsSql", _liquidService.ReadParseRenderTemplate("./Sql/entitlements.sql", hash));
            // The column and table fragments are rendered without parameters. The query template
            // then receives all three fragments through the same hash.
            hash.Add("placeSelectColumnsSql", _liquidService.ReadParseRenderTemplate("./Sql/placeSelectColumns.sql"));
            hash.Add("placeFromTablesSql", _liquidService.ReadParseRenderTemplate("./Sql/placeFromTables.sql"));
            var dataTable = _databaseQueryService.ExecuteQuery("./Sql/getPlaceByIDList.sql", hash);

            List<PlaceDto> placeDtoList = new List<PlaceDto>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // Each row is turned into a PlaceDto so the summary tab can use the place pool.
                // The list tab writes the raw DataTable instead.
                placeDtoList.Add(_placeService.GetPlaceDto(dataRow));
            }
            PlacePoolDto placePoolDto = _placeService.GetPlacePool(reportRequest.UserFilters, placeDtoList);

            ExcelPackage excelPackage = new ExcelPackage();
            AddPlaceListTab(ref excelPackage, reportRequest.DataDictionary, dataTable);
            AddPlaceSummaryTab(ref excelPackage, placePoolDto, reportRequest.UserFilters, reportRequest.DataDictionary, reportRequest.PlaceSuggestionDetail);
            // Tabs appear in the order they are added: Property List, Property Summary, then the
            // about tab.
            AddAboutDalberexTab(ref excelPackage);
            
            // The package is serialized before Dispose is called, and the bytes are returned.
            byte[] excelBytes = excelPackage.GetAsByteArray();
            excelPackage.Dispose();
            return excelBytes;
        }

        /// <summary>
        /// Shared by both outputs. The PDF summary page and the Excel summary tab are built from
        /// the same ReportSummaryDto.
        /// </summary>
        public ReportSummaryDto GetReportSummary(PlacePoolDto placePool, UserFiltersDto userFilters, PlaceSuggestionDetailDto placeSuggestionDetail, DataDictionaryDto dataDictionary, IConfiguration configuration)
        {
            return new ReportSummaryDto(placePool, userFilters, placeSuggestionDetail, dataDictionary, configuration);
        }

        /// <summary>
        /// Writes one column per visible data-dictionary term, in dictionary order. Row 3 holds the
        /// headers and rows 4 onward hold one row per data row. Rows 1 and 2 are left for the logo.
        /// </summary>
        private void AddPlaceListTab(ref ExcelPackage excelPackage, DataDictionaryDto dataDictionary, DataTable dataTable) {

            int rowIndex = 2;
            
            var excelWorksheet = excelPackage.Workbook.Worksheets.Add("Property List");
            rowIndex++;
            
            // The header band spans exactly as many columns as there are visible terms, which
            // matches the columns written below.
            StyleHeaderRow(ref excelWorksheet, rowIndex, 1, dataDictionary.Terms.Count(d => d.Visible));
            XlsFortmatMask xlsFortmatMask = new XlsFortmatMask();
            int columnIndex = 0;
            foreach (DataDictionaryTermDto dataDictionaryTerm in dataDictionary.Terms.Where(d => d.Visible))
            {
                columnIndex++;
                // A "<br>" in a term's text marks a header that should wrap. The tag itself is
                // shown as a space.
                if (dataDictionaryTerm.Text.Contains("<br>"))
                {
                    excelWorksheet.Cells[rowIndex, columnIndex].Style.WrapText = true;
                }
                excelWorksheet.Cells[rowIndex, columnIndex].Value = dataDictionaryTerm.Text.Replace("<br>", " ");
                
                if (dataDictionaryTerm.Format != null && xlsFortmatMask.Numberformat.ContainsKey(dataDictionaryTerm.Format))
                {
                    // A known format key applies its number format to that column's whole data
                    // range, from the row below the header to the last data row. Example: with 10
                    // rows, rows 4 to 13 get the format.
                    excelWorksheet.Cells[rowIndex+1, columnIndex, rowIndex+dataTable.Rows.Count, columnIndex].Style.Numberformat.Format =
                        xlsFortmatMask.Numberformat[dataDictionaryTerm.Format];
                }
            }

            foreach (DataRow dataRow in dataTable.Rows)
            {
                rowIndex++;
                columnIndex = 0;
                // Uses the same Visible filter and order as the header loop, so each value lands
                // under its own header.
                foreach (DataDictionaryTermDto dataDictionaryTerm in dataDictionary.Terms.Where(d => d.Visible))
                {
                    columnIndex++;
                    switch (dataDictionaryTerm.Format)
                    {
                        case "getDateFromJulian":
                            // The raw value must parse as an integer. Otherwise the cell is left
                            // empty. Example: 2415020 is written as 1.
                            if (int.TryParse(dataRow[dataDictionaryTerm.Key].ToString(), out int julianNumber))
                            {
                                excelWorksheet.Cells[rowIndex, columnIndex].Value = julianNumber - 2415019;
                            }
                            break;
                        case "formatSaleStatus":
                            excelWorksheet.Cells[rowIndex, columnIndex].Value = LiquidFilters.FormatSaleStatus(dataRow[dataDictionaryTerm.Key].ToString());
                            break;
                        case "yesNoFormat":
                            excelWorksheet.Cells[rowIndex, columnIndex].Value = LiquidFilters.YesNoFormat(dataRow[dataDictionaryTerm.Key].ToString());
                            break;
                        default:
                            // Any other format, including none, copies the database value
                            // unchanged. Number formatting, if any, comes from the header loop.
                            excelWorksheet.Cells[rowIndex, columnIndex].Value = dataRow[dataDictionaryTerm.Key];
                            break;
                    }
                }
            }
            
            // Sizes the columns before the logo is added, so the picture is not among the measured
            // contents.
            excelWorksheet.Cells.AutoFitColumns();
            AddDalberexLogo(ref excelWorksheet);
        }

        /// <summary>
        /// Lays out three tables, one under another, starting at row 3: search parameters, sector
        /// counts, and low/mean/median/high statistics. A blank row separates each table, and an
        /// italic footnote sits under the last one.
        /// </summary>
        private void AddPlaceSummaryTab(ref ExcelPackage excelPackage, PlacePoolDto placePoolDto, UserFiltersDto userFilters, DataDictionaryDto dataDictionary, PlaceSuggestionDetailDto placeSuggestionDetail)
        {
            var excelWorksheet = excelPackage.Workbook.Worksheets.Add("Property Summary");

            int rowIndex = 2;
            
            var reportSummary = GetReportSummary(placePoolDto, userFilters, placeSuggestionDetail, dataDictionary, _configuration);

            XlsFortmatMask xlsFortmatMask = new XlsFortmatMask();
            
            //  Search Parameters Section
            rowIndex++;
            StyleHeaderRow(ref excelWorksheet, rowIndex, 1, 2);
            excelWorksheet.Cells[rowIndex, 1].Value = "Search Parameters";
            foreach (KeyValuePair<string, string> aFilter in reportSummary.SearchParameterList)
            {
                rowIndex++;
                // Labels each filter with its data-dictionary text, matched on key without regard
                // to case. The raw key is used when no term matches.
                var dataDictionaryTerm = dataDictionary.Terms.Find(t => t.Key.ToLower() == aFilter.Key.ToLower());
                if(dataDictionaryTerm != null)
                {
                    excelWorksheet.Cells[rowIndex, 1].Value = dataDictionaryTerm.Text;    
                }
                else
                {
                    excelWorksheet.Cells[rowIndex, 1].Value = aFilter.Key;
                }
                excelWorksheet.Cells[rowIndex, 2].Value = aFilter.Value;
                excelWorksheet.Cells[rowIndex, 2].Style.WrapText = true;
            }
            // Leaves one blank row, then starts the next table's header.
            rowIndex += 2;

            //  Sector Breakdown Section
            StyleHeaderRow(ref excelWorksheet, rowIndex, 1, 2);
            excelWorksheet.Cells[rowIndex, 1].Value = "Sector";
            excelWorksheet.Cells[rowIndex, 2].Value = "Property Count";

            foreach (var aSectorCount in reportSummary.SectorCountList)
            {
                rowIndex++;
                excelWorksheet.Cells[rowIndex, 1].Value = aSectorCount.Key;
                // Converted to an integer so Excel stores a number rather than text.
                excelWorksheet.Cells[rowIndex, 2].Value = Convert.ToInt32(aSectorCount.Value);
            }
            rowIndex+=2;
            
            //  Summary Statistics Section
            StyleHeaderRow(ref excelWorksheet, rowIndex, 1, 5);
            excelWorksheet.Cells[rowIndex, 2].Value = "Low";
            excelWorksheet.Cells[rowIndex, 3].Value = "Mean";
            excelWorksheet.Cells[rowIndex, 4].Value = "Median";
            excelWorksheet.Cells[rowIndex, 5].Value = "High";
            
            foreach (var aFieldStatistics in reportSummary.FieldStatisticsList)
            {
                rowIndex++;
                excelWorksheet.Cells[rowIndex, 1].Value = aFieldStatistics.Key;

                // The format is applied to all four statistic cells of the row, and only when the
                // format is non-empty and known to the format mask.
                if (aFieldStatistics.Value.Format.Length > 0 && xlsFortmatMask.Numberformat.ContainsKey(aFieldStatistics.Value.Format))
                {
                    excelWorksheet.Cells[rowIndex, 2, rowIndex, 5].Style.Numberformat.Format = xlsFortmatMask.Numberformat[aFieldStatistics.Value.Format];
                }
                
                // Each statistic arrives as text and is written only if it parses as a decimal.
                // Unparseable values leave their cell blank.
                if (decimal.TryParse(aFieldStatistics.Value.Low, out decimal aLow))
                {
                    excelWorksheet.Cells[rowIndex, 2].Value = aLow;    
                }
                
                if (decimal.TryParse(aFieldStatistics.Value.Mean, out decimal aMean))
                {
                    excelWorksheet.Cells[rowIndex, 3].Value = aMean;    
                }
                
                if (decimal.TryParse(aFieldStatistics.Value.Median, out decimal aMedian))
                {
                    excelWorksheet.Cells[rowIndex, 4].Value = aMedian;    
                }
                
                if (decimal.TryParse(aFieldStatistics.Value.High, out decimal aHigh))
                {
                    excelWorksheet.Cells[rowIndex, 5].Value = aHigh;    
                }
            }
            
            // Runs before the footnote row is written, so the footnote's long text is not among
            // the cells measured for column width.
            excelWorksheet.Cells.AutoFitColumns();
            
            //  Footer Comment
            rowIndex++;
            excelWorksheet.Cells[rowIndex, 1].Style.Font.Italic = true;
            excelWorksheet.Cells[rowIndex, 1].Value = "*Aggregate statistics based on availability of property level data";
            
            AddDalberexLogo(ref excelWorksheet);
        }
        
        /// <summary>
        /// Gives one header band the same look on every tab: 40-point height, centred bold white
        /// text on the deep blue fill, across the given column range of one row.
        /// </summary>
        public void StyleHeaderRow(ref ExcelWorksheet excelWorksheet, int rowIndex, int fromColumn, int toColumn)
        {
            excelWorksheet.Row(rowIndex).Height = 40;
            excelWorksheet.Cells[rowIndex, fromColumn, rowIndex, toColumn].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
            excelWorksheet.Cells[rowIndex, fromColumn, rowIndex, toColumn].Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Center;
            excelWorksheet.Cells[rowIndex, fromColumn, rowIndex, toColumn].Style.Font.Bold = true;
            excelWorksheet.Cells[rowIndex, fromColumn, rowIndex, toColumn].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
            excelWorksheet.Cells[rowIndex, fromColumn, rowIndex, toColumn].Style.Fill.BackgroundColor.SetColor(DeepBlueColor);
            excelWorksheet.Cells[rowIndex, fromColumn, rowIndex, toColumn].Style.Font.Color.SetColor(Color.White);
        }

        /// <summary>
        /// Sets the heights of rows 1 and 2 to make room for the picture, which is anchored at the
        /// top-left cell with no offset. Each tab calls this once, because the drawing name is
        /// fixed.
        /// </summary>
        public void AddDalberexLogo(ref ExcelWorksheet excelWorksheet)
        {
            excelWorksheet.Row(1).Height = 60;
            excelWorksheet.Row(2).Height = 10;
            // The using declaration disposes the image when the method returns, after AddPicture
            // has been called.
            using var image = Image.FromFile($".{Path.DirectorySeparatorChar}Assets{Path.DirectorySeparatorChar}dalberexLogo.png");
            var picture = excelWorksheet.Drawings.AddPicture("Dalberex Logo", image);
            picture.SetPosition(0, 0, 0, 0);
        }
        
        public void AddAboutDalberexTab(ref ExcelPackage excelPackage)
        {
            
            var excelWorksheet = excelPackage.Workbook.Worksheets.Add("About Dalberex");

            excelWorksheet.Cells[3, 1].Value = "Dalberex provides commercial real estate market information and analytical tools to real estate professionals through its";
            excelWorksheet.Cells[4, 1].Value = "Dalberex Services subsidiary. Dalberex Services, including its predecessors, was founded in 1980. Dalberex maintains a proprietary";
            excelWorksheet.Cells[5, 1].Value = "database containing detailed information on commercial properties in metropolitan markets and neighborhoods throughout ";
            excelWorksheet.Cells[6, 1].Value = "the U.S. The database contains information on apartment, office, retail, warehouse/distribution, flex/research & development, ";
            excelWorksheet.Cells[7, 1].Value = "self storage, seniors housing properties and affordable housing, and is used by real estate investors, lenders and other professionals to make ";
            excelWorksheet.Cells[8, 1].Value = "informed buying, selling and financing decisions. In addition, Dalberex data is used by debt and equity investors to assess, ";
            excelWorksheet.Cells[9, 1].Value = "quantify and manage the risks of default and loss associated with individual mortgages,properties, portfolios and real estate ";
            excelWorksheet.Cells[10, 1].Value = "backed securities. Dalberex currently provides its information services to many of the nation's leading lending institutions, equity ";
            excelWorksheet.Cells[11, 1].Value = "investors, brokers and appraisers.";
            excelWorksheet.Cells[12, 1].Value = $"Copyright {DateTime.Now.Year} Dalberex, Inc.";
            
            excelWorksheet.Cells.AutoFitColumns();
            AddDalberexLogo(ref excelWorksheet);

        }
        
        /// <summary>
        /// Renders the multi-property summary page under a "Property Summary" header. The
        /// parameters already hold the summary and data-dictionary values merged in GetPdf.
        /// </summary>
        private string GetReportSummaryRml(Hash parameters) {

            string sectionHeaderName = "Property Summary";
            string renderedSectionHeader = SectionHeaderTemplate.Render(Hash.FromAnonymousObject(new { name = sectionHeaderName }), null);
            parameters["sectionHeader"] = renderedSectionHeader;

            string rml = _liquidService.ReadParseRenderTemplate("./Rml/ReportSections/reportSummary.rml", parameters);

            return rml;

        }

        /// <summary>
        /// Downloads the street view and parcel map images one after the other, with blocking calls
        /// inside the per-place parallel loop. Both are stored as base64 strings for the placeInfo
        /// template to embed. parameters["Place"] must hold a PlaceDto.
        /// </summary>
        private string GetPlaceInfoRml(Hash parameters)
        {

            using WebClient webClient = new WebClient();
            byte[] streetViewImageBytes = webClient.DownloadData(((PlaceDto)parameters["Place"]).StreetViewImageUrl);
            parameters["streetViewImageBytes"] = Convert.ToBase64String(streetViewImageBytes);
            
            byte[] parcelStaticMapImageBytes = webClient.DownloadData(((PlaceDto)parameters["Place"]).ParcelStaticMapImageUrl);
            parameters["parcelStaticMapImageBytes"] = Convert.ToBase64String(parcelStaticMapImageBytes);
            
            string rml = _liquidService.ReadParseRenderTemplate("./Rml/ReportSections/placeInfo.rml", parameters);

            return rml;
        }
        
        /// <summary>
        /// The shared renderer behind every section. Each named subsection template in subDirName
        /// is rendered with the full hash. The section's layout.rml then receives the subsection
        /// names in order, a name-to-RML map, and the rendered header.
        /// </summary>
        private string GetSectionRml(Hash parameters, List<string> subSections, string sectionName, string subDirName)
        {
            Dictionary<string, string> subSectionRml = new Dictionary<string, string>();
            parameters["subSectionRml"] = subSectionRml;
            foreach (string aSubsection in subSections)
            {
                // Dictionary.Add throws on a duplicate key, so each subsection name may appear
                // only once per call. Every subsection render shares the same hash, so they all
                // see the images and flags added earlier for this place.
                subSectionRml.Add(aSubsection, _liquidService.ReadParseRenderTemplate($"./Rml/ReportSections/{subDirName}/{aSubsection}.rml", parameters));    
            }
            // These keys are overwritten on every call. A section's values replace the previous
            // section's in the shared hash, after that section's RML has already been captured as
            // a string.
            parameters["subSections"] = subSections;
            parameters["subSectionRml"] = subSectionRml;

            if (sectionName.Length > 0)
            {
                //  Not sure why I need to make a new Hash from the anon object, but this only works when it gets passed in as hash
                var renderedSectionHeader = SectionHeaderTemplate.Render(Hash.FromAnonymousObject(new { name = sectionName }), null);
                parameters["sectionHeader"] = renderedSectionHeader;
            }
            else
            {
                // An empty section name produces no header. The sales history pages after the
                // first rely on this.
                parameters["sectionHeader"] = "";
            }
            
            string rml = _liquidService.ReadParseRenderTemplate($"./Rml/ReportSections/{subDirName}/layout.rml", parameters);

            return rml;
        }
        
        /// <summary>
        /// Downloads the submarket map image into the hash, then renders the single market monitor
        /// subsection in the preflight dashboard layout.
        /// </summary>
        private string GetPreflightRml(Hash parameters)
        {
            List<string> subSections = new List<string>()
            {
                "marketMonitor"
            };
            
            using WebClient webClient = new WebClient();
            byte[] submarketStaticMapImageBytes = webClient.DownloadData(((PlaceDto)parameters["Place"]).SubmarketStaticMapImageUrl);
            parameters["submarketStaticMapImageBytes"] = Convert.ToBase64String(submarketStaticMapImageBytes);
            
            return GetSectionRml(parameters, subSections, "Preflight", "preflightDashboard");
        }

        /// <summary>
        /// Builds the list of overview subsections from the place's Has… flags, in a fixed order. A
        /// flag that is false or null leaves its subsection out, because Convert.ToBoolean returns
        /// false for null.
        /// </summary>
        private string GetOverviewRml(Hash parameters)
        {

            List<string> subSections = new List<string>();
            
            if (Convert.ToBoolean(parameters["HasMarketContext"]))
            {
                subSections.Add("marketContext");
            }
            if (Convert.ToBoolean(parameters["HasAttributesAndStructurals"]))
            {
                subSections.Add("propertyAttributesAndStructurals");
            }
            
            if (Convert.ToBoolean(parameters["HasAffPlace"])) {
                subSections.Add("affPlace");
            }
            
            if (Convert.ToBoolean(parameters["HasCurrentPerformance"]))
            {
                subSections.Add("currentPerformance");
            }
            if (Convert.ToBoolean(parameters["HasValuationAndTaxes"]))
            {
                subSections.Add("valuationAndTaxes");
            }
            if (Convert.ToBoolean(parameters["HasMostRecentSale"]))
            {
                subSections.Add("mostRecentSale");
            }
            if (Convert.ToBoolean(parameters["HasPropertyContacts"]))
            {
                subSections.Add("propertyContacts");
            }
            if (Convert.ToBoolean(parameters["HasAmenities"])) {
                subSections.Add("amenities");
            }
            
            return GetSectionRml(parameters, subSections, "Overview", "overview");
        }

        /// <summary>
        /// Fetches the rent-and-vacancy chart image by the chart id set on the place. Both leasing
        /// subsections are always rendered; only the chart is fetched from the cache.
        /// </summary>
        private string GetLeasingActivityRml(Hash parameters)
        {

            byte[] rentAndVacancyTrendChartBytes = _chartCacheService.GetRentAndVacancyChartImage(((PlaceDto)parameters["Place"]).RentAndVacancyChartId);
            string rentAndVacancyTrendChart = Convert.ToBase64String(rentAndVacancyTrendChartBytes);
            
            parameters["rentAndVacancyTrendChart"] = rentAndVacancyTrendChart;

            List<string> subSections = new List<string>()
            {
                "askingRentAndVacancyTrends",
                "unitMix"
            };
            
            return GetSectionRml(parameters, subSections, "Leasing Activity", "leasingActivity");
        }

        /// <summary>
        /// Renders one previous sale, picked by PreviousSalesIndex, which GetPdf sets before each
        /// call. Index 0 gets the section header and the recent-sales subsection. Other indices get
        /// neither, so they follow on as continuation pages.
        /// </summary>
        private string GetSalesHistoryRml(Hash parameters)
        {

            List<string> subSections = new List<string>();
            string sectionName = "";

            if ((int)parameters["PreviousSalesIndex"] == 0)
            {
                sectionName = "Sales History";
                subSections.Add("recentSales");
            }
            
            // PreviousSales comes from the PlaceDetailDto merged into the hash. The index must
            // fall inside this list.
            List<SaleDto> previousSales = (List<SaleDto>) parameters["PreviousSales"];
            
            // The sale overview is always included. The subsections after it depend on flags of
            // the selected sale, checked in a fixed order.
            subSections.Add("overview");
            if (previousSales[(int)parameters["PreviousSalesIndex"]].HasMarketConditions)
            {
                subSections.Add("marketConditions");
            }
            if (previousSales[(int)parameters["PreviousSalesIndex"]].HasCapRate)
            {
                subSections.Add("capRate");
            }
            if (previousSales[(int)parameters["PreviousSalesIndex"]].HasSaleContacts)
            {
                subSections.Add("contacts");
            }
            if (previousSales[(int)parameters["PreviousSalesIndex"]].HasFinancialDetails)
            {
                subSections.Add("financialDetails");
            }
            if (previousSales[(int)parameters["PreviousSalesIndex"]].HasSaleTenants)
            {
                subSections.Add("tenants");
            }
            
            return GetSectionRml(parameters, subSections, sectionName, "salesHistory");
        }
        
        /// <summary>
        /// Renders the single executive-briefing subsection. GetPdf calls it both from the
        /// preflight block and from the metro/submarket block.
        /// </summary>
        private string GetMetroSubmarketEbRml(Hash parameters)
        {
            List<string> subSections = new List<string>()
            {
                "executiveBriefing"
            };
            
            return GetSectionRml(parameters, subSections, "Metro/Submarket Executive Briefing", "metroSubmarketEB");
        }
        
        private string GetMetroSubmarketTrendChartsRml(Hash parameters)
        {
            List<string> subSections = new List<string>();
            
            PlaceDto Place = (PlaceDto)parameters["Place"];

            // Uses the submarket id when the place has one, and the metro id when SubmarketId is
            // null or empty. The same id is used for all three charts below.
            var askingRentTrendChartBytes = _chartCacheService.GetMetroSubmarketChartImage((string.IsNullOrEmpty(Place.SubmarketId) ? Place.MsaId : Place.SubmarketId), "marketRentPctChange");
            var askingRentChart = Convert.ToBase64String(askingRentTrendChartBytes);
            parameters["askingRentChart"] = askingRentChart;
            
            var inventoryTrendChartBytes = _chartCacheService.GetMetroSubmarketChartImage((string.IsNullOrEmpty(Place.SubmarketId) ? Place.MsaId : Place.SubmarketId), "inventoryPctChange");
            var inventoryTrendChart = Convert.ToBase64String(inventoryTrendChartBytes);
            parameters["inventoryTrendChart"] = inventoryTrendChart;
            
            var vacancyRateChartBytes = _chartCacheService.GetMetroSubmarketChartImage((string.IsNullOrEmpty(Place.SubmarketId) ? Place.MsaId : Place.SubmarketId), "vacPercent");
            var vacancyRateChart = Convert.ToBase64String(vacancyRateChartBytes);
            parameters["vacancyRateChart"] = vacancyRateChart;

            // The layout lists subsections in this order, which differs from the order the charts
            // are fetched in. Each template reads its chart by hash key.
            subSections.Add("askingRentGrowth");
            subSections.Add("vacancyRateGrowth");
            subSections.Add("inventory");
            
            return GetSectionRml(parameters, subSections, "Metro/Submarket Trend Charts", "metroSubmarketTrendCharts");
        }

        /// <summary>
        /// Fetches all three trend charts whatever the flags say. Only the subsections whose Has…
        /// flag is true are rendered, so a fetched chart may go unused.
        /// </summary>
        private string GetValuationRml(Hash parameters)
        {

            var salePriceTrendChartBytes = _chartCacheService.GetSalePriceTrendChartImage(((PlaceDto)parameters["Place"]).MsaId);
            var salePriceTrendChart = Convert.ToBase64String(salePriceTrendChartBytes);
            parameters["salePriceTrendChart"] = salePriceTrendChart;

            var capRateTrendChartBytes = _chartCacheService.GetCapRateTrendChartImage(((PlaceDto)parameters["Place"]).Id, ((PlaceDto)parameters["Place"]).MsaId);
            var capRateTrendChart = Convert.ToBase64String(capRateTrendChartBytes);
            parameters["capRateTrendChart"] = capRateTrendChart;
            
            var salesTransactionTrendChartBytes = _chartCacheService.GetSalesTransactionTrendChartImage(((PlaceDto)parameters["Place"]).Id, ((PlaceDto)parameters["Place"]).MsaId);
            var salesTransactionTrendChart = Convert.ToBase64String(salesTransactionTrendChartBytes);
            parameters["salesTransactionTrendChart"] = salesTransactionTrendChart;

            List<string> subSections = new List<string>();
            // The tax history table needs no fetched image. Its subsection depends on its flag
            // alone.
            if (Convert.ToBoolean(parameters["HasTaxHistoryTableData"]))
            {
                subSections.Add("taxHistoryDataTable");
            }
            if (Convert.ToBoolean(parameters["HasSalePriceTrendChartData"]))
            {
                subSections.Add("salePriceTrend");
            }
            if (Convert.ToBoolean(parameters["HasCapRateTrendChartData"]))
            {
                subSections.Add("capRateTrend");
            }
            if (Convert.ToBoolean(parameters["HasSalesTransactionTrendChartData"]))
            {
                subSections.Add("salesTransactionTrend");
            }
            
            return GetSectionRml(parameters, subSections, "Valuation", "valuation");
        }
    }
}
