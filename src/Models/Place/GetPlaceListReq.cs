/*
 * Request body that pairs a chosen place suggestion with the user's secondary filters.
 */
using WeldeVik.Models.PlaceSuggestion;
using WeldeVik.Models.UserFilters;

namespace WeldeVik.Models.Place {
    public class GetPlaceListReq {
        public PlaceSuggestionDetailDto PlaceSuggestionDetail { get; set; }
        public SecondaryUserFiltersDto UserFilters { get; set; }
    }
}
