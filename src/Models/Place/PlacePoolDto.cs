/*
 * Holds summary values for a pool of places as plain settable properties with no logic of their
 * own. Category fields such as sector, zip or zoning pair a list of string key/value entries with
 * a ListDictionary companion. Numeric fields are described by Low, Mean, Median and High strings,
 * and IsEntitled is a single flag. The constructor creates empty containers for most of the
 * category pairs so code that fills the object can add to them directly, while the statistic
 * strings start null.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace WeldeVik.Models.Place
{
    public class PlacePoolDto
    {
        /// <summary>
        /// Each list and ListDictionary assigned here starts empty, not null, so an empty pool
        /// serializes as empty collections and callers can Add without a null check. Properties not
        /// assigned here, including the statistic strings and IsEntitled, keep their defaults.
        /// </summary>
        public PlacePoolDto()
        {
            Sector = new List<KeyValuePair<string, string>>();
            // ListDictionary is the non-generic singly linked dictionary. Lookups scan the entries
            // one by one, and keys are objects compared with Equals. A null key throws
            // ArgumentNullException, and Add with a key already present throws ArgumentException,
            // so code that tallies values must test Contains or use the indexer to overwrite.
            SectorCount = new ListDictionary();

            Submarket = new List<KeyValuePair<string, string>>();
            SubmarketCount = new ListDictionary();

            Zip = new List<KeyValuePair<string, string>>();
            ZipCount = new ListDictionary();

            State = new List<KeyValuePair<string, string>>();
            StateCount = new ListDictionary();

            City = new List<KeyValuePair<string, string>>();
            CityCount = new ListDictionary();

            County = new List<KeyValuePair<string, string>>();
            CountyCount = new ListDictionary();

            YearRenovated = new List<KeyValuePair<string, string>>();
            YearRenovatedCount = new ListDictionary();

            Msa = new List<KeyValuePair<string, string>>();
            MsaCount = new ListDictionary();

            Zoning = new List<KeyValuePair<string, string>>();
            ZoningCount = new ListDictionary();

            BuildingClass = new List<KeyValuePair<string, string>>();
            BuildingClassCount = new ListDictionary();

            TaxYear = new List<KeyValuePair<string, string>>();
            TaxYearCount = new ListDictionary();

            AssessedYear = new List<KeyValuePair<string, string>>();
            AssessedYearCount = new ListDictionary();

            ConstructionStatus = new List<KeyValuePair<string, string>>();
            ConstructionStatusCount = new ListDictionary();

            BuyerSellerRelationship = new List<KeyValuePair<string, string>>();
            BuyerSellerRelationshipCount = new ListDictionary();

            IsOpportunityZone = new List<KeyValuePair<string, string>>();
            IsOpportunityZoneCount = new ListDictionary();
        }

        /// <summary>
        /// The key/value lists, unlike their ListDictionary partners, accept duplicate keys and
        /// keep entries in the order added. Nothing in this class keeps a list and its partner in
        /// step.
        /// </summary>
        public List<KeyValuePair<string, string>> Sector { get; set; }
        public ListDictionary SectorCount { get; set; }
        public List<KeyValuePair<string, string>> Submarket { get; set; }
        public ListDictionary SubmarketCount { get; set; }
        public List<KeyValuePair<string, string>> PropertyType { get; set; }
        public ListDictionary PropertyTypeCount { get; set; }
        public List<KeyValuePair<string, string>> Zip { get; set; }
        public ListDictionary ZipCount { get; set; }
        public List<KeyValuePair<string, string>> State { get; set; }
        public ListDictionary StateCount { get; set; }
        public List<KeyValuePair<string, string>> City { get; set; }
        public ListDictionary CityCount { get; set; }
        public List<KeyValuePair<string, string>> County { get; set; }
        public ListDictionary CountyCount { get; set; }
        public List<KeyValuePair<string, string>> YearRenovated { get; set; }
        public ListDictionary YearRenovatedCount { get; set; }
        public List<KeyValuePair<string, string>> Msa { get; set; }
        public ListDictionary MsaCount { get; set; }
        public List<KeyValuePair<string, string>> Zoning { get; set; }
        public ListDictionary ZoningCount { get; set; }
        public List<KeyValuePair<string, string>> BuildingClass { get; set; }
        public ListDictionary BuildingClassCount { get; set; }
        public List<KeyValuePair<string, string>> TaxYear { get; set; }
        public ListDictionary TaxYearCount { get; set; }
        public List<KeyValuePair<string, string>> AssessedYear { get; set; }
        public ListDictionary AssessedYearCount { get; set; }
        public List<KeyValuePair<string, string>> ConstructionStatus { get; set; }
        public ListDictionary ConstructionStatusCount { get; set; }
        public List<KeyValuePair<string, string>> BuyerSellerRelationship { get; set; }
        public ListDictionary BuyerSellerRelationshipCount { get; set; }
        public List<KeyValuePair<string, string>> IsOpportunityZone { get; set; }
        public ListDictionary IsOpportunityZoneCount { get; set; }

        /// <summary>
        /// Every statistic is stored as a string, so numbers arrive already formatted and an unset
        /// value is null rather than 0. Consumers must parse them before comparing or sorting,
        /// since ordinal string order puts "900" after "1000".
        /// </summary>
        public string SizeSqftLow { get; set; }
        public string SizeSqftMean { get; set; }
        public string SizeSqftMedian { get; set; }
        public string SizeSqftHigh { get; set; }
        public string SizeUnitLow { get; set; }
        public string SizeUnitMean { get; set; }
        public string SizeUnitMedian { get; set; }
        public string SizeUnitHigh { get; set; }
        public string YearBuiltLow { get; set; }
        public string YearBuiltMean { get; set; }
        public string YearBuiltMedian { get; set; }
        public string YearBuiltHigh { get; set; }
        public string RentPsfLow { get; set; }
        public string RentPsfMean { get; set; }
        public string RentPsfMedian { get; set; }
        public string RentPsfHigh { get; set; }
        public string RentPerUnitLow { get; set; }
        public string RentPerUnitMean { get; set; }
        public string RentPerUnitMedian { get; set; }
        public string RentPerUnitHigh { get; set; }
        public string SalePriceLow { get; set; }
        public string SalePriceMean { get; set; }
        public string SalePriceMedian { get; set; }
        public string SalePriceHigh { get; set; }
        /// <summary>
        /// The sale-date statistics follow the same four-value pattern, again as text, so any date
        /// arithmetic happens after parsing.
        /// </summary>
        public string SaleDateJulianLow { get; set; }
        public string SaleDateJulianMean { get; set; }
        public string SaleDateJulianMedian { get; set; }
        public string SaleDateJulianHigh { get; set; }
        public string VacancyLow { get; set; }
        public string VacancyMean { get; set; }
        public string VacancyMedian { get; set; }
        public string VacancyHigh { get; set; }
        public string CapRateLow { get; set; }
        public string CapRateMean { get; set; }
        public string CapRateMedian { get; set; }
        public string CapRateHigh { get; set; }
        public string MetroCapRateLow { get; set; }
        public string MetroCapRateMean { get; set; }
        public string MetroCapRateMedian { get; set; }
        public string MetroCapRateHigh { get; set; }
        public string TaxAmountLow { get; set; }
        public string TaxAmountMean { get; set; }
        public string TaxAmountMedian { get; set; }
        public string TaxAmountHigh { get; set; }
        public string AssessedValueLow { get; set; }
        public string AssessedValueMean { get; set; }
        public string AssessedValueMedian { get; set; }
        public string AssessedValueHigh { get; set; }
        public string EffRentPsfLow { get; set; }
        public string EffRentPsfMean { get; set; }
        public string EffRentPsfMedian { get; set; }
        public string EffRentPsfHigh { get; set; }
        public string EffRentPerUnitLow { get; set; }
        public string EffRentPerUnitMean { get; set; }
        public string EffRentPerUnitMedian { get; set; }
        public string EffRentPerUnitHigh { get; set; }
        public string SizeLotSqftLow { get; set; }
        public string SizeLotSqftMean { get; set; }
        public string SizeLotSqftMedian { get; set; }
        public string SizeLotSqftHigh { get; set; }
        public string SizeLotAcreLow { get; set; }
        public string SizeLotAcreMean { get; set; }
        public string SizeLotAcreMedian { get; set; }
        public string SizeLotAcreHigh { get; set; }
        /// <summary>
        /// A single flag for the whole pool, defaulting to false; no per-place values are combined
        /// in this class.
        /// </summary>
        public bool IsEntitled { get; set; }
    }
}
