/*
 * Decides which unit-mix table columns to show for a property and in what order. The parameterless
 * constructor builds a catalogue of known columns (key, header text and format name) and an empty
 * visible list. The constructor taking a place detail adds a sector-specific label column, sets
 * the table title and picks the sector's candidate keys. A candidate is kept only when at least
 * one unit-mix entry has a non-empty value in the property named by the key with its first letter
 * upper-cased, so visible columns follow the sector list's order and fully blank columns are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldeVik.Models.Place;

namespace WeldeVik.Models.UnitMix
{
    public class UnitMixMetaDataDto
    {
        public UnitMixMetaDataDto()
        {
            TableColumn = new List<TableColumnDto>();

            // Keys are camel-case unit-mix property names. The label column is left out here and
            // added per sector, so the catalogue holds ten entries before the sector constructor
            // runs.
            AllTableColumn = new List<TableColumnDto>()
            {
                new TableColumnDto
                {
                    Key = "units",
                    Value = "Units",
                    Format = ""
                },
                new TableColumnDto
                {
                    Key = "avgSf",
                    Value = "Avg Unit Size",
                    Format = "getNumberRounded"

                },
                new TableColumnDto
                {
                    Key = "lowRent",
                    Value = "Low Rent-Asking",
                    Format = "getDollarRounded"
                },
                new TableColumnDto
                {
                    Key = "highRent",
                    Value = "High Rent-Asking",
                    Format = "getDollarRounded"
                },
                new TableColumnDto
                {
                    Key = "avgRent",
                    Value = "Avg Rent-Asking",
                    Format = "getDollarRounded"
                },
                new TableColumnDto
                {
                    Key = "avgRentPsf",
                    Value = "Current Rent PSF",
                    Format = "getDollar"
                },
                new TableColumnDto
                {
                    Key = "effRentPsf",
                    Value = "Effective Rent PSF",
                    Format = "getDollar"
                },
                new TableColumnDto
                {
                    Key = "sizePct",
                    Value = "Percent of Total Units",
                    Format = "addPercent"
                },
                new TableColumnDto
                {
                    Key = "increasePct",
                    Value = "Expected Increase Amount",
                    Format = "addPercent"
                },
                new TableColumnDto
                {
                    Key = "scheduledIncrease",
                    Value = "Scheduled Increase",
                    Format = ""
                }
            };
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so AllTableColumn and TableColumn exist
        /// before the switch appends to them.
        /// </summary>
        public UnitMixMetaDataDto(PlaceDetailDto placeDetail) : this()
        {
            List<string> aSectorColumnList = new List<String>();
            // An unknown sector id falls to the default branch, which leaves the candidate list
            // empty, so TableColumn stays empty and Title becomes an empty string.
            switch (placeDetail.Place.SectorId)
            {
                case "Apt":
                    AllTableColumn.Add(new TableColumnDto { Key = "label", Value = "Type", Format = "" });
                    Title = "Unit Mix";
                    aSectorColumnList = new List<string>()
                    { "label", "units", "avgSf", "lowRent", "highRent", "avgRent", "avgRentPsf", "effRentPsf" };
                    break;
                case "Sto":
                    AllTableColumn.Add(new TableColumnDto { Key = "label", Value = "Type", Format = "" });
                    Title = "Unit Details";
                    aSectorColumnList = new List<string>()
                    { "label", "avgRent", "avgRentPsf" };
                    break;
                case "Aff":
                    AllTableColumn.Add(new TableColumnDto { Key = "label", Value = "Type", Format = "" });
                    Title = "Floor Plan Details";
                    aSectorColumnList = new List<string>()
                    { "label", "avgSf", "avgRent", "avgRentPsf"};
                    break;
                // Only this sector heads the label column "Care Type", and only it offers sizePct,
                // scheduledIncrease and increasePct.
                case "Snr":
                    AllTableColumn.Add(new TableColumnDto { Key = "label", Value = "Care Type", Format = "" });
                    Title = "Unit Mix";
                    aSectorColumnList = new List<string>()
                    { "label", "sizePct", "avgRent", "scheduledIncrease", "increasePct" };
                    break;
                default:
                    AllTableColumn.Add(new TableColumnDto { Key = "label", Value = "Type", Format = "" });
                    Title = "";
                    break;
            }

            // Example: for sector "Sto" with entries whose AvgRentPsf values are all empty, label
            // and avgRent pass, and TableColumn ends up with those two columns in that order. An
            // empty UnitMix yields no columns at all.
            foreach (var aSectorTableColumn in aSectorColumnList)
            {
                // Every key must name a readable property on the entries, and each value must be
                // non-null, because GetProperty, GetValue and ToString are chained directly. Only
                // whether any entry qualifies matters here.
                var aRentAvailable = placeDetail.UnitMix
                    .Where(u => u.GetType().GetProperty(UppercaseFirst(aSectorTableColumn)).GetValue(u).ToString() != "")
                    .Select(u => u.Id);
                if (aRentAvailable.Any())
                    TableColumn.Add(AllTableColumn
                        .SingleOrDefault(kvp => kvp.Key == aSectorTableColumn));
            }

        }

        /// <summary>
        /// Private and filled only by the constructors; it is the lookup source for TableColumn.
        /// </summary>
        private List<TableColumnDto> AllTableColumn { get; set; }

        public List<TableColumnDto> TableColumn { get; set; }

        public String Title { get; set; }
        /// <summary>
        /// Maps a camel-case column key to its property name, e.g. "effRentPsf" to "EffRentPsf".
        /// Null or empty input gives an empty string.
        /// </summary>
        static String UppercaseFirst(string s)
        {
            // Check for empty string.  
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            // Return char and concat substring.  
            return char.ToUpper(s[0]) + s.Substring(1);
        }
    }
    /// <summary>
    /// One column definition: Key matches a unit-mix property in camel case, Value is the header
    /// text, and Format carries a format name as a string, empty when none.
    /// </summary>
    public class TableColumnDto
    {
        public String Key { get; set; }
        public String Value { get; set; }
        public String Format { get; set; }
    }
}
