/*
 * Contract turning text into suggestion DTOs and resolving a chosen suggestion or a point into
 * detail.
 */
using System.Collections.Generic;
using WeldeVik.Models;
using WeldeVik.Models.PlaceSuggestion;

namespace WeldeVik.Services.PlaceSuggestionService
{
    public interface IPlaceSuggestionService
    {
        List<PlaceSuggestionDto> GetSuggestions(string input);
        PlaceSuggestionDetailDto GetSuggestionDetail(PlaceSuggestionDto placeSuggestion);
        PlaceSuggestionDetailDto GetSuggestionDetail(PointDto point);
    }
}
