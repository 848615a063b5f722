/*
 * Exposes place suggestion lookups over HTTP. A GET turns free-text input into a list of
 * suggestions, and two POSTs resolve either a chosen suggestion or a map point into suggestion
 * detail. Each route hands its input to IPlaceSuggestionService and wraps the result in 200 OK.
 */
using WeldeVik.Models;
using WeldeVik.Models.PlaceSuggestion;
using WeldeVik.Services.EmailService;
using WeldeVik.Services.JwtService;
using WeldeVik.Services.LiquidService;
using WeldeVik.Services.PlaceService;
using WeldeVik.Services.PlaceSuggestionService;
using WeldeVik.Services.ReportService;
using WeldeVik.Services.UsageService;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace WeldeVik.Controllers
{
    public class PlaceSuggestionController : Controller
    {
        private readonly IPlaceSuggestionService _placeSuggestionService;
        private readonly ILogger _logger;

        public PlaceSuggestionController(IPlaceSuggestionService placeSuggestionService, ILogger<PlaceSuggestionController> logger)
        {
            _placeSuggestionService = placeSuggestionService;
            _logger = logger;
        }

        [HttpGet]
        [Route("api/placeSuggestion")]
        public IActionResult GetSuggestions(string input)
        {
            _logger.LogDebug("GetSuggestions: {@SuggestionInput}", input);

            // Null or empty input gets 400 before any lookup, but whitespace-only input passes
            // through.
            if (string.IsNullOrEmpty(input))
            {
                return BadRequest();
            }

            // Each single quote is doubled before the service sees it, e.g. St. Mary's becomes St.
            // Mary''s, while the debug log above records the undoubled text.
            var result = _placeSuggestionService.GetSuggestions(input.Replace("'", "''"));
            return Ok(result);
        }

        [HttpPost]
        [Route("api/placeSuggestion")]
        public IActionResult GetSuggestionDetail([FromBody] PlaceSuggestionDto placeSuggestion)
        {
            _logger.LogDebug("GetSuggestionDetail: {@PlaceSuggestionDto}", placeSuggestion);

            var result = _placeSuggestionService.GetSuggestionDetail(placeSuggestion);
            return Ok(result);
        }

        [HttpPost]
        [Route("api/placeSuggestion/point")]
        public IActionResult GetSuggestionDetailByPoint([FromBody] PointDto point)
        {
            // The log message matches the POST above, so only the property name (PointDto versus
            // PlaceSuggestionDto) tells the two routes apart in the logs.
            _logger.LogDebug("GetSuggestionDetail: {@PointDto}", point);

            var result = _placeSuggestionService.GetSuggestionDetail(point);
            return Ok(result);
        }
    }
}
