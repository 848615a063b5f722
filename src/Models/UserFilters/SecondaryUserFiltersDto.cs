/*
 * Holds the secondary search filters: free-text fields, phone-suppression flags, id-keyed
 * dictionaries with a bool per key, and low/high range bounds. The constructor creates an empty
 * dictionary for each of the fifteen id sets, so code can read or add keys without null checks,
 * and sets every flag false. The text fields and range bounds stay null until they are assigned.
 */
using System;
using System.Collections.Generic;

namespace WeldeVik.Models.UserFilters
{
    public class SecondaryUserFiltersDto
    {
        /// <summary>
        /// The false assignments repeat the bool default; they state the starting values but change
        /// nothing.
        /// </summary>
        public SecondaryUserFiltersDto()
        {
            SubmarketId = new Dictionary<string, bool>();
            PropertyTypeId = new Dictionary<string, bool>();
            ZipId = new Dictionary<string, bool>();
            StateId = new Dictionary<string, bool>();
            CityId = new Dictionary<string, bool>();
            CountyId = new Dictionary<string, bool>();
            YearRenovatedId = new Dictionary<string, bool>();
            MsaId = new Dictionary<string, bool>();
            ZoningId = new Dictionary<string, bool>();
            BuildingClassId = new Dictionary<string, bool>();
            TaxYearId = new Dictionary<string, bool>();
            AssessedYearId = new Dictionary<string, bool>();
            ConstructionStatusId = new Dictionary<string, bool>();
            BuyerSellerRelationshipId = new Dictionary<string, bool>();
            IsOpportunityZoneId = new Dictionary<String, bool>();
            SuppressBlankManagementCompanyPhone = false;
            SuppressBlankDeveloperPhone = false;
            SuppressBlankBuyerPhone = false;
            SuppressBlankSellerPhone = false;
            SuppressBlankBuyerBrokerPhone = false;
            SuppressBlankSellerBrokerPhone = false;
            SuppressNonEntitled = false;
        }

        /// <summary>
        /// Free-text criteria, null until set.
        /// </summary>
        public String Owner { get; set; }
        public String StreetAddress { get; set; }
        public String ManagementCompany { get; set; }
        public String Developer { get; set; }
        public String ParcelNumber { get; set; }
        public String Buyer { get; set; }
        public String Seller { get; set; }
        public String BuyerBroker { get; set; }
        public String SellerBroker { get; set; }
        /// <summary>
        /// Each SuppressBlank flag belongs to one party: management company, developer, buyer,
        /// seller, buyer broker or seller broker. SuppressNonEntitled also exists on
        /// PrimaryUserFiltersDto, and the two are separate values.
        /// </summary>
        public bool SuppressBlankManagementCompanyPhone { get; set; }
        public bool SuppressBlankDeveloperPhone { get; set; }
        public bool SuppressBlankBuyerPhone { get; set; }
        public bool SuppressBlankSellerPhone { get; set; }
        public bool SuppressBlankBuyerBrokerPhone { get; set; }
        public bool SuppressBlankSellerBrokerPhone { get; set; }
        public bool SuppressNonEntitled { get; set; }
   
        /// <summary>
        /// Each dictionary maps an id string to a bool. The setters accept any value, including
        /// null, so only the constructor guarantees the dictionaries exist. MsaId here is a
        /// dictionary, unlike the single string MsaId in PrimaryUserFiltersDto.
        /// </summary>
        public  Dictionary<String, bool> SubmarketId { get; set; }
        public  Dictionary<String, bool> PropertyTypeId { get; set; }
        public  Dictionary<String, bool> ZipId { get; set; }
        public  Dictionary<String, bool> StateId { get; set; }
        public  Dictionary<String, bool> CityId { get; set; }
        public  Dictionary<String, bool> CountyId { get; set; }
        public  Dictionary<String, bool> YearRenovatedId { get; set; }
        public  Dictionary<String, bool> MsaId { get; set; }
        public  Dictionary<String, bool> ZoningId { get; set; }
        public  Dictionary<String, bool> BuildingClassId { get; set; }
        public  Dictionary<String, bool> TaxYearId { get; set; }
        public  Dictionary<String, bool> AssessedYearId { get; set; }
        public  Dictionary<String, bool> ConstructionStatusId { get; set; }
        public  Dictionary<String, bool> BuyerSellerRelationshipId { get; set; }
        public  Dictionary<String, bool> IsOpportunityZoneId { get; set; }

        /// <summary>
        /// Range bounds are raw strings in Low/High pairs. Nothing here checks that a value is
        /// numeric or that Low does not exceed High, so parsing and ordering are left to the
        /// consumer.
        /// </summary>
        public  String YearRenovatedLow { get; set; }
        public  String YearRenovatedHigh { get; set; }
        public  String SizeBedLow { get; set; }
        public  String SizeBedHigh { get; set; }
        public  String SizeRoomLow { get; set; }
        public  String SizeRoomHigh { get; set; }
        public  String EffRentPerUnitLow { get; set; }
        public  String EffRentPerUnitHigh { get; set; }
        public  String EffRentPsfLow { get; set; }
        public  String EffRentPsfHigh { get; set; }
        public  String VacancyLow { get; set; }
        public  String VacancyHigh { get; set; }
        public  String CapRateLow { get; set; }
        public  String CapRateHigh { get; set; }
        public  String MetroCapRateLow { get; set; }
        public  String MetroCapRateHigh { get; set; }
        public  String TaxAmountLow { get; set; }
        public  String TaxAmountHigh { get; set; }
        public  String AssessedValueLow { get; set; }
        public  String AssessedValueHigh { get; set; }
        /// <summary>
        /// Lot size has separate square-foot and acre pairs, stored independently and never
        /// converted into each other.
        /// </summary>
        public  String SizeLotSqftLow { get; set; }
        public  String SizeLotSqftHigh { get; set; }
        public  String SizeLotAcreLow { get; set; }
        public  String SizeLotAcreHigh { get; set; }
    }
}
