/*
 * Exposes the place search API as JSON under /api/place. The authorized actions take the company
 * and customer ids from JWT claims and pass them, with the posted filters, to the place service,
 * which returns lists, filter pools and details. The detail action also logs usage. Two anonymous
 * endpoints sit beside them: a point lookup guarded by a client IP check filter, and place counts
 * that are served with CORS and kept in the memory cache under a twenty-minute sliding expiry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using WeldeVik.Services.PlaceService;
using WeldeVik.Models.PlaceCount;
using WeldeVik.Models.Place;
using WeldeVik.Models.UserFilters;
using WeldeVik.Models;
using WeldeVik.Services.UsageService;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.AspNetCore.Authorization;

namespace WeldeVik.Controllers
{
    /// <summary>
    /// The class-level Authorize covers every action. AllowAnonymous on the point and count actions
    /// exempts those two from it.
    /// </summary>
    [Authorize]
    [Route("/api/place")]
    public class PlaceController : Controller
    {
        private readonly IPlaceService _placeService;
        private readonly IConfiguration _configuration;
        private readonly IUsageService _usageService;
        private readonly ILogger _logger;
        private readonly IMemoryCache _cache;

        public PlaceController(IPlaceService placeService, IConfiguration configuration, IUsageService usageService, ILogger<PlaceController> logger, IMemoryCache cache)
        {
            _placeService = placeService;
            _configuration = configuration;
            _usageService = usageService;
            _logger = logger;
            _cache = cache;
        }

        [Authorize]
        [HttpPost("/api/place/search")]
        public IActionResult GetPlaceList([FromBody]PrimaryUserFiltersDto primaryUserFiltersDto)
        {
            _logger.LogDebug("GetPlacePool: {@PrimaryUserFiltersDto}", primaryUserFiltersDto);

            var identity = (ClaimsIdentity)HttpContext.User.Identity;
            int companyId = int.Parse(identity.FindFirst("companyId").Value);

            // The search uses the primary filters alone, and the company id from the claims scopes
            // it.
            List<PlaceDto> placeList = _placeService.GetPlaceList(primaryUserFiltersDto, companyId);

            // This object is still empty when GetPlacePool sees it below, so the pool reflects
            // only the primary filters. It is filled afterwards by reflection.
            SecondaryUserFiltersDto testSecondaryUserFiltersDto = new SecondaryUserFiltersDto();

            UserFiltersDto testUserFiltersDto = new UserFiltersDto
            {
                PrimaryUserFilters = primaryUserFiltersDto,
                SecondaryUserFilters = testSecondaryUserFiltersDto
            };

            PlacePoolDto placePool = _placeService.GetPlacePool(testUserFiltersDto, placeList);

            // Each configured name must be a PlacePoolDto property. If that property is a List of
            // string pairs, its keys fill the property of the same name plus "Id" on the secondary
            // filters, all set true. For example, a name N copies pool.N keys into NId. A name
            // that is not a property makes GetValue throw, and a property of another type is
            // skipped.
            var filters = _configuration["secondaryCheckBoxFilterList"].Split(",");

            foreach (var filter in filters)
            {
                Dictionary<string, bool> filterItem = new Dictionary<string, bool>();

                if (placePool.GetType().GetProperty(filter).GetValue(placePool) is List<KeyValuePair<string, string>> pool)
                {
                    pool.ForEach(p => filterItem.Add(p.Key, true));
                    testSecondaryUserFiltersDto.GetType().GetProperty(filter+"Id").SetValue(testSecondaryUserFiltersDto, filterItem);
                }
            }            

            // The client gets a full-selection starting point for the secondary filters together
            // with the pool and the unfiltered list.
            var result = new { secondaryUserFiltersDto = testSecondaryUserFiltersDto, placePoolDto = placePool, placeList = placeList};

            return Ok(result);
        }

        [AllowAnonymous]
        [ServiceFilter(typeof(ActionFilters.ClientIpCheckFilter))]
        [HttpPost("/api/place/searchByPoint")]
        public IActionResult GetPlaceList( [FromBody]PointDto pointDto)
        {
            // ClientIpCheckFilter runs before this anonymous action.
            PlaceDetailByPointDto placeDetailByPointDto = _placeService.GetPlaceDetailByPoint(pointDto);

            // A non-empty MatchType is the only sign of a match, and anything else answers 404.
            if (!string.IsNullOrEmpty(placeDetailByPointDto.MatchType))
            {
                return Ok(placeDetailByPointDto);
            }
            else
            {
                return NotFound();
            }
        }

        [Authorize]
        [HttpPost("/api/place/filter")]
        public IActionResult GetFilterPlaceList([FromBody]UserFiltersDto userFiltersDto)
        {
            _logger.LogDebug("GetPlaces: {@UserFiltersDto}", userFiltersDto);

            var identity = (ClaimsIdentity)HttpContext.User.Identity;
            int companyId = int.Parse(identity.FindFirst("companyId").Value);

            // The primary search is run again for each call. The secondary filters then narrow
            // that list.
            List<PlaceDto> placeList = _placeService.GetPlaceList(userFiltersDto.PrimaryUserFilters, companyId);

            var result = new
            {
                placeList = _placeService.FilterPlaceList(userFiltersDto.SecondaryUserFilters, placeList, ""),
                placePoolDto = _placeService.GetPlacePool(userFiltersDto, placeList)
            };

            return Ok(result);
        }

        [Authorize]
        [HttpGet("{id}")]
        public IActionResult GetPlace(string id)
        {
            _logger.LogDebug("GetPlace: {@PlaceId}", id);

            var identity = (ClaimsIdentity)HttpContext.User.Identity;
            int companyId = int.Parse(identity.FindFirst("companyId").Value);
            int customerId = int.Parse(identity.FindFirst("customerId").Value);
            // The flag is true only for the exact lowercase string "true", so "True" gives false.
            // ClientController reads the same claim with Convert.ToBoolean, which accepts either
            // case.
            bool hasPreflightDashboard =
                identity.FindFirst("hasPreflightDashboard").Value.Equals("true");

            var placeDetailDtoList = _placeService.GetPlaceDetails(new List<string>() { id }, companyId, hasPreflightDashboard);

            if (!placeDetailDtoList.Any())
            {
                return StatusCode(404);
            }

            // Usage is logged only after a detail was found, so a 404 leaves no entry.
            _usageService.LogUsage(
                customerId,
                _configuration["placeSearchDetailsReportTemplateId"],
                HttpContext.Connection.RemoteIpAddress.ToString(),
                new List<string>() { id },
                "H");

            return Ok(placeDetailDtoList[0]);
        }

        [AllowAnonymous]
        [EnableCors("CorsPolicy")]
        [HttpPost("/api/place/counts")]
        public IActionResult GetPlaceCountBySectorFips([FromBody]PlaceCountReq placeCountReq)
        {
            _logger.LogDebug("GetPlaceCountBySectorFips: {@PlaceCountReq}", placeCountReq);

            // The serialized request is the cache key. Two sector lists with the same values in
            // another order therefore produce separate entries.
            string cacheKey = JsonConvert.SerializeObject(placeCountReq);
            List<PlaceCount> placeCounts;
            if (!_cache.TryGetValue(cacheKey, out placeCounts))
            {
                placeCounts = _placeService.GetCounts(placeCountReq.State, placeCountReq.SectorId);
                // Empty results are never cached, so they are queried again on every request.
                if (placeCounts.Count > 0)
                {
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                        .SetSlidingExpiration(TimeSpan.FromMinutes(20))
                        .SetPriority(CacheItemPriority.Normal);

                    _logger.LogTrace("Place Count Cache MISS: " + cacheKey, cacheKey);
                    _cache.Set(cacheKey, placeCounts, cacheEntryOptions);
                }
            }

            // Cached lists are never empty, so this warning only follows a fresh query.
            if (placeCounts.Count == 0)
            {
                _logger.LogWarning("GetCounts query returned 0 rows: state={@state} sectorid={@sectorids}", placeCountReq.State, placeCountReq.SectorId);
            }

            return Ok(placeCounts);
        }
    }
}
