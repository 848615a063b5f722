/*
 * Describes a report request: a format name, the selected ids, user filters, a data dictionary, a
 * place suggestion and page sections.
 */
using System.Collections.Generic;
using WeldeVik.Models.DataDictionary;
using WeldeVik.Models.Place;
using WeldeVik.Models.PlaceSuggestion;
using WeldeVik.Models.UserFilters;

namespace WeldeVik.Models
{
    public class ReportRequestDto
    {
        /// <summary>
        /// Creates every collection and nested DTO except PlaceSuggestionDetail, which stays null
        /// until set.
        /// </summary>
        public ReportRequestDto()
        {
            DataDictionary = new DataDictionaryDto();
            Ids = new List<string>();
            UserFilters = new UserFiltersDto();
            Sections = new List<PlaceDetailSection>();
        }

        public string ReportFormat { get; set; }
        public List<string> Ids { get; set; }
        public DataDictionaryDto DataDictionary { get; set; }
        public UserFiltersDto UserFilters { get; set; }
        public PlaceSuggestionDetailDto PlaceSuggestionDetail { get; set; }
        public List<PlaceDetailSection> Sections { get; set; }
    }
}
