/*
 * Serves the main page of a place search client and the endpoints that support it. The index
 * actions authenticate the caller against cfServer by forwarding the request cookies. They then
 * combine that JSON response, an entitlements query, the customer's saved term defaults and the
 * sector list into view data, including a JWT. The authorized actions read their caller details
 * back from claims in that token. They produce PDF or spreadsheet reports, save term defaults,
 * send feedback email and log usage. Configuration keys supply the server address, template ids,
 * export limits and whether authentication is enforced.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Net.Mail;
using DotLiquid;
using WeldeVik.Models;
using WeldeVik.Services.CfIntegrationService;
using WeldeVik.Services.DataDictionaryService;
using WeldeVik.Models.UserFilters;
using WeldeVik.Models.Place;
using WeldeVik.Models.PlaceSuggestion;
using WeldeVik.Models.DataDictionary;
using WeldeVik.Services.DatabaseQueryService;
using WeldeVik.Services.EmailService;
using WeldeVik.Services.JwtService;
using WeldeVik.Services.ReportService;
using WeldeVik.Services.UsageService;
using WeldeVik.Services.CustomerDefaultsService;
using WeldeVik.Services.PlaceService;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Microsoft.Extensions.Primitives;
using WeldeVik.Services.ChartService;

namespace WeldeVik.Controllers
{
    /// <summary>
    /// The two index actions have no route of their own, so they answer at the site root through
    /// this class route, split by their POST and GET attributes. Every other action gives an
    /// absolute route.
    /// </summary>
    [Route("/")]
    public class ClientController : Controller
    {
        private readonly IReportService _reportService;

        private readonly IConfiguration _configuration;
        private readonly IJwtService _jwtService;

        private readonly ICfIntegrationService _cfIntegrationService;

        private readonly IUsageService _usageService;

        private readonly IDataDictionaryService _dataDictionaryService;
        private readonly IEmailService _emailService;

        private readonly IDatabaseQueryService _databaseQueryService;

        private readonly ILogger _logger;

        private readonly ICustomerDefaultsService _customerDefaultsService;

        private readonly IPlaceService _placeService;

        private readonly IChartService _chartService;
        private readonly IChartCacheService _chartCacheService;

        /// <summary>
        /// The logger is typed to this controller, so its entries carry this controller's category.
        /// </summary>
        public ClientController(
            IReportService reportService, 
            IConfiguration configuration,
            IPlaceService placeService,
            ICfIntegrationService cfIntegrationService, 
            IJwtService jwtService, 
            IUsageService usageService,
            IDataDictionaryService dataDictionaryService,
            IEmailService emailService,
            IDatabaseQueryService databaseQueryService,
            ILogger <ClientController> logger,
            ICustomerDefaultsService customerDefaultsService,
            IChartService chartService, IChartCacheService chartCacheService)
        {
            _reportService = reportService;
            _configuration = configuration;
            _cfIntegrationService = cfIntegrationService;
            _jwtService = jwtService;
            _usageService = usageService;
            _dataDictionaryService = dataDictionaryService;
            _emailService = emailService;
            _databaseQueryService = databaseQueryService;
            _logger = logger;
            _customerDefaultsService = customerDefaultsService;
            _placeService = placeService;
            _chartService = chartService;
            _chartCacheService = chartCacheService;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [AllowAnonymous]
        [HttpPost]
        public IActionResult IndexPost(string placeSuggestion, string primaryUserFilters)
        {
            // Both values arrive as JSON text in form fields, and malformed JSON makes
            // DeserializeObject throw before any authentication takes place.
            PlaceSuggestionDto placeSuggestionDto = JsonConvert.DeserializeObject<PlaceSuggestionDto>(placeSuggestion);
            PrimaryUserFiltersDto primaryUserFiltersDto = JsonConvert.DeserializeObject<PrimaryUserFiltersDto>(primaryUserFilters);

            return IndexAll(placeSuggestionDto, primaryUserFiltersDto);
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [AllowAnonymous]
        [HttpGet]
        public IActionResult IndexGet()
        {
            // The GET path starts from empty objects, so the sector map is empty and IndexAll
            // later switches every sector on.
            return IndexAll(new PlaceSuggestionDto(), new PrimaryUserFiltersDto());
        }

        [HttpGet]
        private IActionResult IndexAll(PlaceSuggestionDto placeSuggestion, PrimaryUserFiltersDto primaryUserFilters)
        {

            _logger.LogDebug("IndexAll: {@PlaceSuggestionDto}{@PrimaryUserFiltersDto}", placeSuggestion, primaryUserFilters);

            IRequestCookieCollection cookies = HttpContext.Request.Cookies;
            // The caller's own cookies go to the placeAuth endpoint, so the caller's session on
            // cfServer decides the result. The result carries both the JSON body and the cookies
            // that endpoint set.
            AuthenticationRequest authResult = _cfIntegrationService.Authenticate(_configuration["cfServer"] + "/placeAuth", cookies);

            // Each key read below with ToString must be present in this object, because a missing
            // key yields null and the ToString call then throws.
            JObject data = JObject.Parse(authResult.Responce);

            // Redelegate request back to CF if not authenticated
            if (Convert.ToBoolean(_configuration["enforceAuthentication"]) && !Convert.ToBoolean(data["HASPLACESEARCH"].ToString()))
            {
                // This line is reached only when enforcement is on. With enforcement off, &&
                // short-circuits and HASPLACESEARCH is never read.
                _logger.LogDebug("IndexAll: redirect");
                return this.Redirect(_configuration["cfServer"] ?? "");
            }

            string companyId = data["COMPANYID"].ToString();

            string templateId = _configuration["placeSearchListTemplateId"];

            var queryParams = Hash.FromAnonymousObject(new { companyId, reportTemplateId = templateId });
            // The company id and the list template id are passed as a DotLiquid Hash. Only the row
            // count of the result is used: any row at all makes the seventh token argument true.
            DataTable dataTable = _databaseQueryService.ExecuteQuery("./Sql/entitlements.sql", queryParams);

      // The name joins FIRSTNAME and LASTNAME with a space, and a missing part becomes empty
      // because string concatenation tolerates null. The last flag is true when cfServer grants
      // the dashboard or when enforcement is off. The (bool) cast throws if HASPREFLIGHTDASHBOARD
      // is absent.
      ViewData["token"] = _jwtService.GetJwtToken(
        data["CUSTOMERID"].ToString(), 
        data["FIRSTNAME"] + " " + data["LASTNAME"], 
        data["COMPANYID"].ToString(), 
        data["COMPANYNAME"].ToString(), 
        data["LOGOPATH"].ToString(), 
        data["CUSTOMTEXT"].ToString(), 
        dataTable.Rows.Count > 0, 
        (bool)data["HASPREFLIGHTDASHBOARD"] || !Convert.ToBoolean(_configuration["enforceAuthentication"]));

            DataDictionaryDto dataDictionary = _dataDictionaryService.GetDefaultDataDictionary();

            // CUSTOMERID must be an integer string, otherwise Convert.ToInt32 throws.
            List<string> customerDefaults = _customerDefaultsService.GetCustomerDefaults(Convert.ToInt32(data["CUSTOMERID"].ToString()));

            // Saved defaults replace the dictionary's own visibility: every term is hidden, then
            // only terms whose Id matches a saved id are shown. For example, terms A, B and C with
            // defaults [B] leave only B visible. Saved ids with no matching term are skipped by
            // the null-conditional. With no saved defaults, the dictionary keeps its own
            // visibility.
            if (customerDefaults.Count > 0)
            {
                dataDictionary.Terms.ForEach(t => t.Visible = false);
                customerDefaults.ForEach(id =>
                    dataDictionary.Terms.Find(t => t.Id == id.ToString())?.Visible = true);
            }

            ViewData["dataDictionary"] = dataDictionary;

            // Cookies set by cfServer during authentication are copied onto this response, so the
            // browser keeps the same cookies for both sites.
            foreach (Cookie cookie in authResult.Cookies)
            {
                CookieOptions cookieOptions = new CookieOptions()
                {
                    Domain = cookie.Domain,
                    Path = cookie.Path,
                    Secure = cookie.Secure,
                    HttpOnly = cookie.HttpOnly,
                    // A session cookie has no expiry and stays one.
                    Expires = cookie.Expires == DateTime.MinValue ? null : new DateTimeOffset(cookie.Expires)
                };

                // The value is URL-decoded first because Response.Cookies.Append encodes it again.
                // Without that step, an already encoded value would be encoded twice.
                Response.Cookies.Append(cookie.Name, WebUtility.UrlDecode(cookie.Value), cookieOptions);
            }

            ViewData["header"] = data["HEADER"].ToString();
            ViewData["footer"] = data["FOOTER"].ToString();

            ViewData["placeSuggestion"] = placeSuggestion;

            // An empty sector map means no selection came in. Every sector key from GetSectorList
            // is then added as selected.
            if (!primaryUserFilters.SectorId.Any())
            {
                _placeService.GetSectorList().ForEach(s => {
                    primaryUserFilters.SectorId.Add(s.Key, true);
                });
            }

            ViewData["primaryUserFilters"] = primaryUserFilters;

            // These limits and the key are handed over as raw configuration strings. Each is null
            // when its key is unset.
            ViewData["maxRecords"] = _configuration["maxRecords"];

            ViewData["maxPdfExportRecords"] = _configuration["maxPdfExportRecords"];
            ViewData["maxXlsExportRecords"] = _configuration["maxXlsExportRecords"];
            ViewData["googleApiKey"] = _configuration["googleApiKey"];

            return View("Index");
        }

        [AllowAnonymous]
        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("/error")]
        public IActionResult ErrorPage()
        {
            // This action always answers with status 500 and an empty body.
            return StatusCode(500);
        }

        [AllowAnonymous]
        [HttpGet]
        [Route("/configInfo")]
        public IActionResult ConfigInfo()
        {
            // Only the two names from the database section are returned.
            Dictionary<string, string> config = new Dictionary<string, string>()
            {
                { "initialCatalog", _configuration["database:initialCatalog"] },
                { "serverName", _configuration["database:serverName"] }
            };

            return Json(config);
        }

        [Authorize]
        [HttpGet]
        [Route("/setDbConfig")]
        public IActionResult SetDbConfig(string serverName, string initialCatalog)
        {
            _logger.LogInformation("SetDbConfig: {@ServerName} {@InitialCatalog}",serverName,initialCatalog);
            // The file name comes from the environment name. For example, Development gives
            // appsettings.Development.json in the working directory.
            string env = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
            // The file must exist and hold a database object, or reading, parsing or the indexing
            // below throws.
            JObject appSettings = JObject.Parse(System.IO.File.ReadAllText("appsettings." + env + ".json"));
            appSettings["database"]["serverName"] = serverName;
            appSettings["database"]["initialCatalog"] = initialCatalog;

            // The whole document is written back, so every other setting in the file is kept as
            // parsed.
            System.IO.File.WriteAllText("appsettings." + env + ".json", appSettings.ToString());
            System.Threading.Thread.Sleep(1000);

            // The relative path resolves beside /setDbConfig, which lands on /configInfo to show
            // the configured names.
            return this.Redirect("./configInfo");
        }

        [Authorize]
        [HttpPost("/report/")]
        public IActionResult GetReport([FromBody]ReportRequestDto reportRequest)
        {
            _logger.LogInformation("GetReport: {@ReportRequestDto}", reportRequest);
            // Caller details come from JWT claims. A missing claim makes FindFirst return null,
            // and the .Value read then throws.
            var identity = (ClaimsIdentity)HttpContext.User.Identity;
            int companyId = int.Parse(identity.FindFirst("companyId").Value);
            int customerId = int.Parse(identity.FindFirst("customerId").Value);
            var logoPath = identity.FindFirst("logoPath").Value;
            var customText = identity.FindFirst("customText").Value;
            var allowListViewDownload = Convert.ToBoolean(identity.FindFirst("allowListViewDownload").Value);
            var hasPreflightDashboard = Convert.ToBoolean(identity.FindFirst("hasPreflightDashboard").Value);

            // Either more than one id or any spreadsheet counts as a list download and needs
            // allowListViewDownload. For example, Ids [a] with "p" passes, but Ids [a, b] with "p"
            // is refused without that claim.
            if ((reportRequest.Ids.Count > 1 || reportRequest.ReportFormat == "x") && !allowListViewDownload)
            {
                return BadRequest("You are not entitled to this download. Please contact Customer Service.");
            }

            // Usage is logged before the format is checked, so a request with an unsupported
            // format is still recorded. A null ReportFormat throws at ToUpper.
            _usageService.LogUsage(
                customerId,
                _configuration["placeSearchDetailsReportTemplateId"],
                HttpContext.Connection.RemoteIpAddress.ToString(),
                reportRequest.Ids,
                reportRequest.ReportFormat.ToUpper());

            switch (reportRequest.ReportFormat)
            {
                case "p":
                    // When no sections are chosen, the request's own list is filled with a default
                    // PDF layout and every entry checked. It has overview, sale history with most
                    // recent sale as a radio option, leasing activity, valuation, and
                    // metro/submarket with executive briefing and trend charts.
                    if (reportRequest.Sections.Count == 0)
                    {
                        reportRequest.Sections.Add(new PlaceDetailSection
                        {
                            Checked = true,
                            Id = "#overview",
                            Label = "Overview"
                        });
                        var salesHistorySection = new PlaceDetailSection
                        {
                            Checked = true,
                            Id = "#sale-history",
                            Label = "Sale History"
                        };
                        salesHistorySection.Sections.Add(new PlaceDetailSection
                        {
                            Checked = true,
                            Id = "#most-recent-sale",
                            Label = "Most Recent Sale",
                            Type = "radio"
                        });
                        reportRequest.Sections.Add(salesHistorySection);
                        reportRequest.Sections.Add(new PlaceDetailSection
                        {
                            Checked = true,
                            Id = "#leasing-activity",
                            Label = "Leasing Activity"
                        });
                        reportRequest.Sections.Add(new PlaceDetailSection
                        {
                            Checked = true,
                            Id = "#valuation",
                            Label = "Valuation"
                        });
                        var metroSection = new PlaceDetailSection
                        {
                            Checked = true,
                            Id = "#metro-submarket",
                            Label = "Metro/Submarket"
                        };
                        metroSection.Sections.Add(new PlaceDetailSection
                        {
                            Checked = true,
                            Id = "#executive-briefing",
                            Label = "Executive Briefing"
                        });
                        metroSection.Sections.Add(new PlaceDetailSection
                        {
                            Checked = true,
                            Id = "#trend-charts",
                            Label = "Trend Charts"
                        });
                        reportRequest.Sections.Add(metroSection);
                    }

                    var pdfFile = _reportService.GetPdf(reportRequest, customerId, logoPath, customText, companyId, hasPreflightDashboard);
                    return File(pdfFile, "application/pdf", "DalberexPropertyReport.pdf");
                case "x":
                    // The spreadsheet path receives neither the sections nor the customer, logo or
                    // text values, only the request and company.
                    var xlsFile = _reportService.GetXls(reportRequest, companyId);
                    return File(xlsFile, "application/vnd.ms-excel", "DalberexPropertyReport.xlsx");
                // The switch is case-sensitive, so "P" or "X" reach this 400 even though the usage
                // log stores the upper-cased form.
                default:
                    return StatusCode(400, "Unsupported report format");
            }
        }

        [Authorize]
        [HttpPost("/setDefaults/")]
        public IActionResult SetDefaults([FromBody] DataDictionaryDto dataDictionary)
        {
            _logger.LogDebug("SetDefaults: {@DataDictionaryDto}", dataDictionary);
            // Only the ids of visible terms are kept, and IndexAll later reads them back to
            // rebuild visibility. If the service returns no ids for a customer, IndexAll keeps the
            // dictionary's own visibility.
            List<string> terms = dataDictionary.Terms
                .Where(t => t.Visible)
                .Select(t => t.Id).ToList();

            var identity = (ClaimsIdentity)HttpContext.User.Identity;
            int customerId = int.Parse(identity.FindFirst("customerId").Value);

            _customerDefaultsService.SetCustomerDefaults(customerId, terms);

            return Ok();
        }

        [Authorize]
        [HttpPost("/email")]
        public IActionResult SendEmail([FromBody] EmailDto email)
        {
            _logger.LogDebug("SendEmail: {@EmailDto}", email);

            // Sender, recipients and subject are always overwritten from configuration and a fixed
            // text, whatever the client sent for them.
            email.From = _configuration["EmailAddressFrom"];
            // The list is split on commas with no trimming, so "a@x, b@x" yields " b@x" with a
            // leading space.
            email.To = _configuration["emailAddressToList"].Split(",").ToList();
            email.Subject = "Dalberex SE Property Feedback";

            _emailService.SendEmail(email);

            return Ok();
        }

        [Authorize]
        [HttpGet("/logListUsage/")]
        public IActionResult LogUsage()
        {
            _logger.LogDebug("LogUsage:");

            var identity = (ClaimsIdentity)HttpContext.User.Identity;
            int customerId = int.Parse(identity.FindFirst("customerId").Value);
            // This records a usage entry under the list template id with no place ids and the code
            // "H".
            _usageService.LogUsage(
                customerId,
                _configuration["placeSearchListTemplateId"],
                HttpContext.Connection.RemoteIpAddress.ToString(),
                new List<string>(),
                "H"
            );

            return Ok();
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [AllowAnonymous]
        [HttpGet("/ip")]
        public IActionResult Ip()
        {
            // This shows the server's machine name and the caller's address as the connection sees
            // it.
            ViewData["machineName"] = System.Environment.MachineName;
            ViewData["ip"] = HttpContext.Connection.RemoteIpAddress;
            return View();
        }

        [AllowAnonymous]
        [HttpGet("/streetView/{id}")]
        public IActionResult StreetView(string id)
        {
            _logger.LogDebug("streetView: {@PlaceId}", id);
            // The lookup runs as company 0 with the dashboard flag false, because this action is
            // anonymous and has no claims to read.
            var placeDetailDtoList = _placeService.GetPlaceDetails(new List<string>() { id }, 0, false);

            if (!placeDetailDtoList.Any())
            {
                return StatusCode(404);
            }

            // Only the first result's StreetView value reaches the view.
            ViewData["StreetView"] = placeDetailDtoList[0].Place.StreetView;

            return View();
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [AllowAnonymous]
        [HttpGet("/searchTest")]
        public IActionResult SearchTest()
        {
            // The test token is only handed out where authentication is not enforced.
            if (Convert.ToBoolean(_configuration["enforceAuthentication"]))
            {
                return this.Redirect(_configuration["cfServer"] ?? "");
            }

            // The filters start with every sector selected, as on the index GET path.
            PrimaryUserFiltersDto primaryUserFilters = new PrimaryUserFiltersDto();
            foreach (var sector in _placeService.GetSectorList())
            {
                primaryUserFilters.SectorId.Add(sector.Key, true);
            }

            ViewData["primaryUserFilters"] = primaryUserFilters;

            // The token carries fixed test identity values, and both of its flags are false.
            ViewData["token"] = _jwtService.GetJwtToken("0", "test user", "0", "test", "", "", false, false);

            return View();
        }
    }
}
