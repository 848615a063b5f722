/*
 * Builds the summary block of a report from a place pool, the user's filters, the chosen address
 * and a data dictionary. The constructor fills three public lists in order: search parameters,
 * per-sector counts, and Low/Mean/Median/High statistics for six fixed fields. Most values are
 * read by reflection, building property names from configuration strings plus suffixes such as
 * Low, High and Id, so those names must match properties on UserFiltersDto and PlacePoolDto
 * exactly. Range values are formatted by LiquidFilters methods chosen by name from the data
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WeldeVik.Models.DataDictionary;
using WeldeVik.Models.Place;
using WeldeVik.Models.PlaceSuggestion;
using WeldeVik.Models.UserFilters;
using WeldeVik.Util;
using Microsoft.Extensions.Configuration;

namespace WeldeVik.Models
{
    public class ReportSummaryDto
    {
        public List<KeyValuePair<string, string>> SearchParameterList { get; set; }
        public List<KeyValuePair<string, string>> SectorCountList { get; }
        public List<KeyValuePair<string, FieldStatistics>> FieldStatisticsList { get; set; }
        /// <summary>
        /// Maps each PlacePoolDto statistic prefix to the formatter name and label shown in the
        /// report; list order sets output order.
        /// </summary>
        private readonly List<KeyValuePair<string, FieldStatisticsField>> _fieldStatisticFieldList = new List<KeyValuePair<string, FieldStatisticsField>>();

        /// <summary>
        /// placeSuggestionDetail must not be null, because its Description fills the first search
        /// parameter before any filter is read.
        /// </summary>
        public ReportSummaryDto(PlacePoolDto placePoolDto, UserFiltersDto userFilters, PlaceSuggestionDetailDto placeSuggestionDetail, DataDictionaryDto dataDictionary, IConfiguration configuration)
        {
            _fieldStatisticFieldList.Add(new KeyValuePair<string, FieldStatisticsField>("YearBuilt", new FieldStatisticsField("getNumber", "Year Built")));
            _fieldStatisticFieldList.Add(new KeyValuePair<string, FieldStatisticsField>("SizeSqft", new FieldStatisticsField("getFormattedNumber", "Gross Building Area (SF)")));
            _fieldStatisticFieldList.Add(new KeyValuePair<string, FieldStatisticsField>("SizeUnit", new FieldStatisticsField("getFormattedNumber", "Number of Units")));
            _fieldStatisticFieldList.Add(new KeyValuePair<string, FieldStatisticsField>("SalePrice", new FieldStatisticsField("getDollarRounded", "Sale Price")));
            _fieldStatisticFieldList.Add(new KeyValuePair<string, FieldStatisticsField>("TaxAmount", new FieldStatisticsField("getDollarRounded", "Tax Amount")));
            _fieldStatisticFieldList.Add(new KeyValuePair<string, FieldStatisticsField>("AssessedValue", new FieldStatisticsField("getDollarRounded", "Assessed Value")));


            SearchParameterList = new List<KeyValuePair<string, string>>();
            SectorCountList = new List<KeyValuePair<string, string>>();
            FieldStatisticsList = new List<KeyValuePair<string, FieldStatistics>>();

            SearchParameterList.Add(new KeyValuePair<string, string>("Address Search", placeSuggestionDetail.Description));
            BuildSearchParameterList(placePoolDto, userFilters, dataDictionary, configuration);
            BuildSectorCountList(placePoolDto);
            BuildFieldStatisticsList(placePoolDto);
        }


        private void BuildSearchParameterList(PlacePoolDto placePoolDto, UserFiltersDto userFilters, DataDictionaryDto dataDictionary, IConfiguration configuration)
        {
            // Each configuration key holds a comma-separated list of filter names and must be
            // present, since Split is called on its value directly.
            var primaryRangeFilterList = configuration["primaryRangeFilterList"].Split(",").ToList();
            var secondaryRangeFilterList = configuration["secondaryRangeFilterList"].Split(",").ToList();
            var rangeFilterList = primaryRangeFilterList.Concat(secondaryRangeFilterList);
            
            var primaryCheckBoxFilterList = configuration["primaryCheckBoxFilterList"].Split(",").ToList();
            var secondaryCheckBoxFilterList = configuration["secondaryCheckBoxFilterList"].Split(",").ToList();
            var checkBoxFilterList = primaryCheckBoxFilterList.Concat(secondaryCheckBoxFilterList);
            
            var textFilterList = configuration["textFilterList"].Split(",").ToList();

            // Contacts is always treated as a text filter whatever the configuration says.
            textFilterList.Add("Contacts");

             // Handle Ranges
            foreach (var aFilter in rangeFilterList)
            {
                // Every range filter needs both a Low and a High property on UserFiltersDto;
                // GetProperty returns null for a missing name and GetValue then throws.
                var low = userFilters.GetType().GetProperty(aFilter + "Low").GetValue(userFilters);
                var high = userFilters.GetType().GetProperty(aFilter + "High").GetValue(userFilters);

                // Matches a dictionary term by capitalizing its first letter, so a key "yearBuilt"
                // matches the filter "YearBuilt".
                var aDict = dataDictionary.Terms.Find(t => t.Key.First().ToString().ToUpper() + t.Key.Substring(1) == aFilter);
                var format = aDict?.Format;
                // Capitalizes the format into a method name on LiquidFilters, e.g.
                // "getDollarRounded" becomes "GetDollarRounded", which is then invoked statically
                // with the value as text.
                if (format != null) { format = format.First().ToString().ToUpper() + format.Substring(1);}
                

                var str = "";
                if (low != null)
                {
                    if (format != null)
                    {
                        str += Type.GetType("WeldeVik.Util.LiquidFilters").GetMethod(format).Invoke(null, new object[] {low.ToString()});
                    }
                    else
                    {
                        str += low.ToString();
                    }
                }
                // The dash is always added, so a low of 1990 with no high gives "1990 - " and only
                // a high of 2000 gives " - 2000".
                str += " - ";

                if (high != null)
                {
                    if (format != null)
                    {
                        str += Type.GetType("WeldeVik.Util.LiquidFilters").GetMethod(format).Invoke(null, new object[] {high.ToString()});
                    }
                    else
                    {
                        str += high.ToString();
                    }
                }

                // A range with neither bound set is left out of the list.
                if (low != null || high != null)
                {
                    SearchParameterList.Add( new KeyValuePair<string, string>(dataDictionary.TermsKeyValueLookup[aFilter].ToString(), str));
                }
            }
            
            foreach (var checkBoxFilter in checkBoxFilterList)
            {
                // The UserFiltersDto property named filter plus "Id" must be a Dictionary from
                // option id to its checked flag.
                var propertyFilterList = ((Dictionary<string,bool>)userFilters.GetType().GetProperty(checkBoxFilter + "Id").GetValue(userFilters));
                if (propertyFilterList.Count > 0)
                {
                    var checkedFilterIds = from fl in propertyFilterList where fl.Value select fl.Key;

                    // Lists the checked options only when some are unchecked: with 5 options and 2
                    // checked both names appear, with all 5 checked the filter is omitted, and
                    // with none checked it appears with an empty value.
                    if (checkedFilterIds.Count() < propertyFilterList.Count)
                    {
                        // PlacePoolDto has a property of the same name holding the
                        // id-to-display-name pairs for that filter.
                        var rowDto = placePoolDto.GetType().GetProperty(checkBoxFilter)?.GetValue(placePoolDto);


                        // Ids are matched without regard to case; an id with no matching pair
                        // yields a null name, dropped by the where clause below.
                        var nameListToDisplay =
                            from cbf in checkedFilterIds
                            select ((List<KeyValuePair<string,string>>)rowDto).Find(kvp => kvp.Key.ToLower() == cbf.ToString().ToLower()).Value;

                        string str = string.Join(", ",
                            from f in nameListToDisplay
                            where f != null
                            select f.ToString());

                        SearchParameterList.Add( new KeyValuePair<string, string>(dataDictionary.TermsKeyValueLookup[checkBoxFilter].ToString(), str));
                    }
                }
            }


            // Text filters with a value are labelled by the data dictionary term when one exists,
            // otherwise by the raw filter name.
            foreach (var textFilter in textFilterList)
            {
                var textFilterValue = userFilters.GetType().GetProperty(textFilter).GetValue(userFilters);
                if (textFilterValue != null)
                {
                    if (dataDictionary.TermsKeyValueLookup.ContainsKey(textFilter))
                    {
                        SearchParameterList.Add(new KeyValuePair<string, string>(dataDictionary.TermsKeyValueLookup[textFilter].ToString(), textFilterValue.ToString()));
                    }
                    else
                    {
                        SearchParameterList.Add(new KeyValuePair<string, string>(textFilter, textFilterValue.ToString()));
                    }
                }
            }
        }


        
        /// <summary>
        /// Turns each sector count into a pair of the sector's display name, found in
        /// placePoolDto.Sector by key, and the count as text; order follows SectorCount
        /// enumeration.
        /// </summary>
        private void BuildSectorCountList(PlacePoolDto placePoolDto)
        {
            foreach (DictionaryEntry aCount in placePoolDto.SectorCount)
            {
                SectorCountList.Add(new KeyValuePair<string, string>(placePoolDto.Sector.Find(kvp => kvp.Key == aCount.Key.ToString()).Value, aCount.Value.ToString()));
            }
        }

        private void BuildFieldStatisticsList(PlacePoolDto placePoolDto)
        {
        
            // For each statistic prefix reads its Low, Mean, Median and High properties from the
            // pool; a null value becomes an empty string.
            foreach (var aStat in _fieldStatisticFieldList)
            {
                var statEntry = new FieldStatistics()
                {
                    Format = aStat.Value.Format,
                    Low = placePoolDto.GetType().GetProperty(aStat.Key + "Low").GetValue(placePoolDto)?.ToString() ?? "",
                    Mean = placePoolDto.GetType().GetProperty(aStat.Key + "Mean").GetValue(placePoolDto)?.ToString() ?? "",
                    Median = placePoolDto.GetType().GetProperty(aStat.Key + "Median").GetValue(placePoolDto)?.ToString()  ?? "",
                    High = placePoolDto.GetType().GetProperty(aStat.Key + "High").GetValue(placePoolDto)?.ToString()  ?? ""
                };

                // Keyed by display label, e.g. "Sale Price", with the getDollarRounded formatter
                // name carried inside the entry.
                FieldStatisticsList.Add(new KeyValuePair<string, FieldStatistics>(aStat.Value.Display, statEntry));

            }
        }

      
    }



    public class FieldStatistics
    {
        public string Format { get; set; }
        public string Low { get; set; }
        public string Mean { get; set; }
        public string Median { get; set; }
        public string High { get; set; }
    }


    /// <summary>
    /// Pairs a formatter name with the label used as the statistic's key in FieldStatisticsList.
    /// </summary>
    public class FieldStatisticsField
    {
        public FieldStatisticsField(string format, string display)
        {
            Format = format;
            Display = display;
        }

        public string Format { get; set; }
        public string Display { get; set; }
    }
}
