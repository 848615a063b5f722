/*
 * Joins the primary and secondary filter sets and gives a flat, read-only view of many of their
 * fields. The constructor creates both halves. Each flat property is a getter that reads the
 * current half on every access, so nothing is copied and a replaced half shows through at once.
 * The viewport, custom polygons, size type, place id, coordinates and suppression flags are
 * reached only through the halves.
 */
using System;
using System.Collections.Generic;

namespace WeldeVik.Models.UserFilters
{
    public class UserFiltersDto
    {
        /// <summary>
        /// Creating both halves here lets the forwarding getters work on a fresh instance. If
        /// either half is later set to null, every getter that reads it throws
        /// NullReferenceException.
        /// </summary>
        public UserFiltersDto()
        {
            PrimaryUserFilters = new PrimaryUserFiltersDto();
            SecondaryUserFilters = new SecondaryUserFiltersDto();
        }

        /// <summary>
        /// Settable, so a whole filter set can be swapped; the flat properties follow the new
        /// object.
        /// </summary>
        public PrimaryUserFiltersDto PrimaryUserFilters { get; set; }
        public SecondaryUserFiltersDto SecondaryUserFilters { get; set; }
        
        /// <summary>
        /// These have getters only; to change a value, set it on PrimaryUserFilters or
        /// SecondaryUserFilters.
        /// </summary>
        public String Contacts => this.PrimaryUserFilters.Contacts;
        public String SizeSqftLow => this.PrimaryUserFilters.SizeSqftLow;
        public String SizeSqftHigh => this.PrimaryUserFilters.SizeSqftHigh;
        public String SizeUnitLow => this.PrimaryUserFilters.SizeUnitLow;
        public String SizeUnitHigh => this.PrimaryUserFilters.SizeUnitHigh;
        public String YearBuiltLow => this.PrimaryUserFilters.YearBuiltLow;
        public String YearBuiltHigh => this.PrimaryUserFilters.YearBuiltHigh;
        public String RentPsfLow => this.PrimaryUserFilters.RentPsfLow;
        public String RentPsfHigh => this.PrimaryUserFilters.RentPsfHigh;
        public String RentPerUnitLow => this.PrimaryUserFilters.RentPerUnitLow;
        public String RentPerUnitHigh => this.PrimaryUserFilters.RentPerUnitHigh;
        public String SalePriceLow => this.PrimaryUserFilters.SalePriceLow;
        public String SalePriceHigh => this.PrimaryUserFilters.SalePriceHigh;
        public String SaleDateJulianLow => this.PrimaryUserFilters.SaleDateJulianLow;
        public String SaleDateJulianHigh => this.PrimaryUserFilters.SaleDateJulianHigh;
        /// <summary>
        /// Returns the primary half's own dictionary instance, so adding or removing keys through
        /// this property changes the filter held in PrimaryUserFilters.
        /// </summary>
        public Dictionary<String, bool> SectorId => this.PrimaryUserFilters.SectorId;

        /// <summary>
        /// These forward the secondary half's free-text fields, which start null.
        /// </summary>
        public String Owner => this.SecondaryUserFilters.Owner;
        public String ManagementCompany => this.SecondaryUserFilters.ManagementCompany;
        public String Developer => this.SecondaryUserFilters.Developer;
        public String ParcelNumber => this.SecondaryUserFilters.ParcelNumber;
        public String Buyer => this.SecondaryUserFilters.Buyer;
        public String Seller => this.SecondaryUserFilters.Seller;
        public String BuyerBroker => this.SecondaryUserFilters.BuyerBroker;
        public String SellerBroker => this.SecondaryUserFilters.SellerBroker;
        public String StreetAddress => this.SecondaryUserFilters.StreetAddress;
        /// <summary>
        /// As with SectorId, each dictionary is the secondary half's own instance, so edits made
        /// through these properties land in SecondaryUserFilters.
        /// </summary>
        public Dictionary<String, bool> SubmarketId => this.SecondaryUserFilters.SubmarketId;
        public Dictionary<String, bool> PropertyTypeId => this.SecondaryUserFilters.PropertyTypeId;
        public Dictionary<String, bool> ZipId => this.SecondaryUserFilters.ZipId;
        public Dictionary<String, bool> StateId => this.SecondaryUserFilters.StateId;
        public Dictionary<String, bool> CityId => this.SecondaryUserFilters.CityId;
        public Dictionary<String, bool> CountyId => this.SecondaryUserFilters.CountyId;
        public Dictionary<String, bool> YearRenovatedId => this.SecondaryUserFilters.YearRenovatedId;
        /// <summary>
        /// MsaId comes from the secondary half and is a dictionary. The primary half's MsaId
        /// string, which starts empty, has no flat counterpart here.
        /// </summary>
        public Dictionary<String, bool> MsaId => this.SecondaryUserFilters.MsaId;
        public Dictionary<String, bool> ZoningId => this.SecondaryUserFilters.ZoningId;
        public Dictionary<String, bool> BuildingClassId => this.SecondaryUserFilters.BuildingClassId;
        public Dictionary<String, bool> TaxYearId => this.SecondaryUserFilters.TaxYearId;
        public Dictionary<String, bool> AssessedYearId => this.SecondaryUserFilters.AssessedYearId;
        public Dictionary<String, bool> ConstructionStatusId => this.SecondaryUserFilters.ConstructionStatusId;
        public Dictionary<String, bool> BuyerSellerRelationshipId => this.SecondaryUserFilters.BuyerSellerRelationshipId;
        public Dictionary<String, bool> IsOpportunityZoneId => this.SecondaryUserFilters.IsOpportunityZoneId;

        /// <summary>
        /// Range bounds pass through unchanged as strings. No parsing happens here, so a null or
        /// non-numeric value reaches whatever reads it.
        /// </summary>
        public String YearRenovatedLow => this.SecondaryUserFilters.YearRenovatedLow;
        public String YearRenovatedHigh => this.SecondaryUserFilters.YearRenovatedHigh;
        public String SizeBedLow => this.SecondaryUserFilters.SizeBedLow;
        public String SizeBedHigh => this.SecondaryUserFilters.SizeBedHigh;
        public String SizeRoomLow => this.SecondaryUserFilters.SizeRoomLow;
        public String SizeRoomHigh => this.SecondaryUserFilters.SizeRoomHigh;
        public String EffRentPerUnitLow => this.SecondaryUserFilters.EffRentPerUnitLow;
        public String EffRentPerUnitHigh => this.SecondaryUserFilters.EffRentPerUnitHigh;
        public String EffRentPsfLow => this.SecondaryUserFilters.EffRentPsfLow;
        public String EffRentPsfHigh => this.SecondaryUserFilters.EffRentPsfHigh;
        public String VacancyLow => this.SecondaryUserFilters.VacancyLow;
        public String VacancyHigh => this.SecondaryUserFilters.VacancyHigh;
        public String CapRateLow => this.SecondaryUserFilters.CapRateLow;
        public String CapRateHigh => this.SecondaryUserFilters.CapRateHigh;
        public String MetroCapRateLow => this.SecondaryUserFilters.MetroCapRateLow;
        public String MetroCapRateHigh => this.SecondaryUserFilters.MetroCapRateHigh;
        public String TaxAmountLow => this.SecondaryUserFilters.TaxAmountLow;
        public String TaxAmountHigh => this.SecondaryUserFilters.TaxAmountHigh;
        public String AssessedValueLow => this.SecondaryUserFilters.AssessedValueLow;
        public String AssessedValueHigh => this.SecondaryUserFilters.AssessedValueHigh;
        /// <summary>
        /// Square-foot and acre lot bounds are forwarded separately, as the secondary half stores
        /// them.
        /// </summary>
        public String SizeLotSqftLow => this.SecondaryUserFilters.SizeLotSqftLow;
        public String SizeLotSqftHigh => this.SecondaryUserFilters.SizeLotSqftHigh;
        public String SizeLotAcreLow => this.SecondaryUserFilters.SizeLotAcreLow;
        public String SizeLotAcreHigh => this.SecondaryUserFilters.SizeLotAcreHigh;
    }
}
