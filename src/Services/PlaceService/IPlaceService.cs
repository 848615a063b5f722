/*
 * Contract for place search: GetPlaceList loads places for primary filters and a company,
 * FilterPlaceList narrows an existing list by secondary filters, and GetPlacePool builds a pool
 * DTO from a list and the full filters. Other members give details by ids, counts by state and
 * sectors, the sector list, default filters and a lookup by point.
 */
using System.Collections.Generic;
using System.Data;
using WeldeVik.Models;
using WeldeVik.Models.Place;
using WeldeVik.Models.PlaceCount;
using WeldeVik.Models.PlaceSuggestion;
using WeldeVik.Models.UserFilters;
using WeldeVik.Services.UsageService;

namespace WeldeVik.Services.PlaceService
{
    public interface IPlaceService
    {
        List<PlaceDto> GetPlaceList(PrimaryUserFiltersDto primaryUserFiltersDto, int companyId);
        List<PlaceDto> FilterPlaceList(SecondaryUserFiltersDto userFiltersDto, List<PlaceDto> placeDtoList, string filterToIgnore = "");
        List<PlaceDetailDto> GetPlaceDetails(List<string> ids, int companyId, bool hasPreflightDashboard);
        PlacePoolDto GetPlacePool(UserFiltersDto userFiltersDto, List<PlaceDto> placeDtoList);
        List<PlaceCount> GetCounts(string state, List<string> sectorids);
        string GetPropMatch(PlaceSuggestionDetailDto placeSuggestionDetail);
        List<KeyValuePair<string, string>> GetSectorList();
        PrimaryUserFiltersDto GetDefaultPrimaryUserFiltersDto();
        PlaceDetailByPointDto GetPlaceDetailByPoint(PointDto pointDto);
        /// <summary>
        /// Maps one DataRow to a PlaceDto, the only member here that works on a raw row.
        /// </summary>
        PlaceDto GetPlaceDto(DataRow dataRow);
    }
}
