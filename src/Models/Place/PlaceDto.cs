/*
 * Turns one database row describing a property into a flat object ready for JSON. The DataRow
 * constructor copies most named columns into string properties through ToString. It converts
 * latitude and longitude to doubles when they are non-empty and parses the parcel outline from
 * well-known text into lists of rounded points. Last, it builds the street-view and static-map
 * helpers from the finished object. Several *Id properties repeat the text of their display
 * column, and JsonIgnore and internal visibility decide which values reach serialized output; the
 * image URL properties read through to the helper objects on each access.
 */
using System;
using System.Collections.Generic;
using System.Data;
using WeldeVik.Models.GoogleMapImage;
using Newtonsoft.Json;
using Terradue.GeoJson.Geometry;

namespace WeldeVik.Models.Place
{
    public class PlaceDto
    {
        /// <summary>
        /// Leaves every property at its default: strings, lists and helper objects null, Lat and
        /// Lng 0, flags false. StreetView and ParcelStaticMap stay null here, so they must be
        /// assigned before the URL getters below are read.
        /// </summary>
        public PlaceDto()
        {
        }

        /// <summary>
        /// Every column named below must exist in the row's table, because the DataRow string
        /// indexer throws ArgumentException for an unknown column name. A database null reads back
        /// as DBNull, whose ToString is the empty string, so missing values become "" rather than
        /// null in the string properties.
        /// </summary>
        public PlaceDto(DataRow dataRow) : this()
        {
            Selected = false;

            Id = dataRow["id"].ToString();
            RentAndVacancyChartId = dataRow["RentAndVacancyChartId"].ToString();
            SectorId = dataRow["sectorId"].ToString();
            Sector = dataRow["sector"].ToString();
            Msa = dataRow["Msa"].ToString();
            MsaId = dataRow["MsaId"].ToString();
            EntitlementMsaId = dataRow["EntitlementMsaId"].ToString();
            SubmarketId = dataRow["SubmarketId"].ToString();
            Submarket = dataRow["Submarket"].ToString();
            if (dataRow["Lat"].ToString().Length > 0)
            {
                Lat = Convert.ToDouble(dataRow["Lat"]);
            }
            if (dataRow["Lng"].ToString().Length > 0)
            {
                Lng = Convert.ToDouble(dataRow["Lng"]);
            }
            PropertyName = dataRow["PropertyName"].ToString();
            StreetAddress = dataRow["streetAddress"].ToString();
            City = dataRow["city"].ToString();
            // CityId, StateId, ZipId, CountyId and several later *Id properties are filled from
            // the very same column as their display property, so each such pair holds identical
            // text.
            CityId = dataRow["city"].ToString();
            State = dataRow["state"].ToString();
            StateId = dataRow["state"].ToString();
            StateId = dataRow["state"].ToString();
            Zip = dataRow["zip"].ToString();
            ZipId = dataRow["zip"].ToString();
            County = dataRow["County"].ToString();
            CountyId = dataRow["County"].ToString();
            ParcelNumber = dataRow["ParcelNumber"].ToString();
            YearBuilt = dataRow["yearbuilt"].ToString();
            YearRenovated = dataRow["YearRenovated"].ToString();
            YearRenovatedId = dataRow["YearRenovated"].ToString();
            Floors = dataRow["Floors"].ToString();
            Buildings = dataRow["Buildings"].ToString();
            SizeSqft = dataRow["SizeSqft"].ToString();
            // Column names do not always match the property: anchorsize, nonanchorsize,
            // payment_type, BLD_IMP_CD, LOC_INF, SEWER and WATER feed differently named
            // properties. Renaming a property therefore does not change which column is read.
            AnchorSizeSqft = dataRow["anchorsize"].ToString();
            NonAnchorSizeSqft = dataRow["nonanchorsize"].ToString();
            SizeUnit = dataRow["SizeUnit"].ToString();
            SizeBed = dataRow["SizeBed"].ToString();
            SizeRoom = dataRow["SizeRoom"].ToString();
            SizeClimateControlled = dataRow["SizeClimateControlled"].ToString();
            SizeNonClimateControlled = dataRow["SizeNonClimateControlled"].ToString();
            SizeRvBoatParking = dataRow["SizeRvBoatParking"].ToString();
            SizeLihtcUnits = dataRow["SizeLihtcUnits"].ToString();
            SizeMarketRateUnits = dataRow["SizeMarketRateUnits"].ToString();
            SizeSection8Units = dataRow["SizeSection8Units"].ToString();
            SizeOtherUnits = dataRow["SizeOtherUnits"].ToString();
            SizeLotSqft = dataRow["SizeLotSqft"].ToString();
            SizeLotAcre = dataRow["SizeLotAcre"].ToString();
            GrossLeasableArea = dataRow["grossLeasableArea"].ToString();
            BuildingClass = dataRow["BuildingClass"].ToString();
            BuildingClassId = dataRow["BuildingClass"].ToString();
            PropertyType = dataRow["PropertyType"].ToString();
            // PropertyTypeId comes from its own PropertyTypeId column, not from PropertyType, so
            // the two can differ.
            PropertyTypeId = dataRow["PropertyTypeId"].ToString();
            TaxYear = dataRow["TaxYear"].ToString();
            TaxYearId = dataRow["TaxYear"].ToString();
            TaxAmount = dataRow["TaxAmount"].ToString();
            SalePrice = dataRow["SalePrice"].ToString();
            SalePricePsf = dataRow["SalePricePsf"].ToString();
            SalePricePerUnit = dataRow["SalePricePerUnit"].ToString();
            Vacancy = dataRow["Vacancy"].ToString();
            RentPsf = dataRow["RentPsf"].ToString();
            RentPerUnit = dataRow["RentPerUnit"].ToString();
            RentClimateControlled = dataRow["RentClimateControlled"].ToString();
            RentNonClimateControlled = dataRow["RentNonClimateControlled"].ToString();
            EffRentPsf = dataRow["EffRentPsf"].ToString();
            EffRentPerUnit = dataRow["EffRentPerUnit"].ToString();
            SaleDateJulian = dataRow["SaleDateJulian"].ToString();
            Owner = dataRow["Owner"].ToString();
            Zoning = dataRow["Zoning"].ToString();
            ZoningId = dataRow["Zoning"].ToString();
            ManagementCompany = dataRow["ManagementCompany"].ToString();
            ManagementCompanyPhone = dataRow["managementCompanyPhone"].ToString();
            Developer = dataRow["Developer"].ToString();
            DeveloperPhone = dataRow["DeveloperPhone"].ToString();
            Website = dataRow["Website"].ToString();
            CapRate = dataRow["CapRate"].ToString();
            MetroCapRate = dataRow["MetroCapRate"].ToString();
            AssessedYear = dataRow["AssessedYear"].ToString();
            AssessedYearId = dataRow["AssessedYear"].ToString();
            AssessedValue = dataRow["AssessedValue"].ToString();
            AssessedLandValue = dataRow["AssessedLandValue"].ToString();
            AppraisedValue = dataRow["AppraisedValue"].ToString();
            AppraisedLandValue = dataRow["AppraisedLandValue"].ToString();
            Buyer = dataRow["Buyer"].ToString();
            BuyerPhone = dataRow["BuyerPhone"].ToString();
            Seller = dataRow["Seller"].ToString();
            SellerPhone = dataRow["SellerPhone"].ToString();
            BuyerBroker = dataRow["BuyerBroker"].ToString();
            BuyerBrokerPhone = dataRow["BuyerBrokerPhone"].ToString();
            SellerBroker = dataRow["SellerBroker"].ToString();
            SellerBrokerPhone = dataRow["SellerBrokerPhone"].ToString();
            QualityScore = dataRow["QualityScore"].ToString();
            RentChange = dataRow["RentChange"].ToString();
            VacancyChange = dataRow["VacancyChange"].ToString();
            PrevQuarterYear = dataRow["PrevQuarterYear"].ToString();
            PrevQuarterQuarter = dataRow["PrevQuarterQuarter"].ToString();
            ConstructionStatus = dataRow["ConstructionStatus"].ToString();
            ConstructionStatusId = dataRow["ConstructionStatus"].ToString();
            ExpectedCompletionDateJulian = dataRow["ExpectedCompletionDateJulian"].ToString();
            ScRecordType = dataRow["ScRecordType"].ToString();
            DeedReference = dataRow["deedreference"].ToString();
            EstimatedGoingInCapRate = dataRow["estimatedGoingInCapRate"].ToString();
            PctInterestPurchased = dataRow["pctinterestpurchased"].ToString();
            PrimaryCareType = dataRow["PrimaryCareType"].ToString();
            MarketVacancy = dataRow["marketVacancy"].ToString();
            MarketRent = dataRow["marketRent"].ToString();
            MarketRentChange = dataRow["marketRentChange"].ToString();
            MarketInventorySf = dataRow["marketInventorySf"].ToString();
            MarketInventoryUnit = dataRow["marketInventoryUnit"].ToString();
            MarketCompletions = dataRow["marketCompletions"].ToString();
            MarketOccupiedStock = dataRow["marketOccupiedStock"].ToString();
            MarketEffRent = dataRow["marketEffRent"].ToString();
            // The property MarketEffRentChang is filled from the marketEffRentChange column and
            // serializes under the property's own name; SubmarketEffRentChang below follows the
            // same pattern.
            MarketEffRentChang = dataRow["marketEffRentChange"].ToString();
            SubmarketVacancy = dataRow["submarketVacancy"].ToString();
            SubmarketRent = dataRow["submarketRent"].ToString();
            SubmarketRentChange = dataRow["submarketRentChange"].ToString();
            SubmarketInventorySf = dataRow["submarketInventorySf"].ToString();
            SubmarketInventoryUnit = dataRow["submarketInventoryUnit"].ToString();
            SubmarketCompletions = dataRow["submarketCompletions"].ToString();
            SubmarketOccupiedStock = dataRow["submarketOccupiedStock"].ToString();
            SubmarketEffRent = dataRow["submarketEffRent"].ToString();
            SubmarketEffRentChang = dataRow["submarketEffRentChange"].ToString();
            PaymentTypes = dataRow["payment_type"].ToString();
            TaxRemaining = dataRow["TaxRemaining"].ToString();
            BuyerSellerRelationship = dataRow["BuyerSellerRelationship"].ToString();
            BuyerSellerRelationshipId = dataRow["BuyerSellerRelationship"].ToString();
            LoanLender = dataRow["LoanLender"].ToString();
            LoanAmount = dataRow["LoanAmount"].ToString();
            LoanType = dataRow["LoanType"].ToString();
            LoanTerm = dataRow["LoanTerm"].ToString();
            BuildingImprovements = dataRow["BLD_IMP_CD"].ToString();
            LocationOverview = dataRow["LOC_INF"].ToString();
            UtilitiesSewer = dataRow["SEWER"].ToString();
            UtilitiesWater = dataRow["WATER"].ToString();
            CeilingHeight = dataRow["ceilingHeight"].ToString();
            NumLoadingDocks = dataRow["numLoadingDocks"].ToString();
            // HasDriveInDoors and HasRailDoors keep the raw column text rather than a bool, so
            // callers interpret the value themselves.
            HasDriveInDoors = dataRow["hasDriveinDoors"].ToString();
            NumDriveInDoors = dataRow["numDriveinDoors"].ToString();
            HasRailDoors = dataRow["hasRailDoors"].ToString();
            NumRailDoors = dataRow["numRailDoors"].ToString();
            IsOpportunityZone = dataRow["isOpportunityZone"].ToString();
            IsOpportunityZoneId = dataRow["isOpportunityZone"].ToString();
            CensusTract = dataRow["CensusTract"].ToString();
            Spaces = dataRow["Spaces"].ToString();

            // Both polygon lists start empty rather than null, so serialization and the map helper
            // get a list even when the row has no parcel shape.
            ParcelPolygon = new List<List<PointDto>>();
            SubmarketPolygon = new List<List<PointDto>>();
            // parcelShape holds well-known text. DBNull or an empty column gives "", which skips
            // parsing and leaves ParcelPolygon empty.
            string wkt = dataRow["parcelShape"].ToString();
            if (wkt.Length > 0)
            {
                // The parsed geometry must be a multipolygon, since the explicit cast throws
                // InvalidCastException for any other geometry type.
                MultiPolygon multiPolygon = (MultiPolygon) Terradue.GeoJson.Geometry.WktExtensions.WktToGeometry(wkt);
                // Each polygon of the multipolygon becomes one inner list, appended in order, so
                // ParcelPolygon[i] corresponds to Polygons[i].
                for (int parcelPolygonIndex = 0; parcelPolygonIndex < multiPolygon.Polygons.Count; parcelPolygonIndex++)
                {
                    var polygon = multiPolygon.Polygons[parcelPolygonIndex];
                    // The new list is added first and then filled through
                    // ParcelPolygon[ParcelPolygon.Count - 1], which is the list just created for
                    // this polygon.
                    ParcelPolygon.Add(new List<PointDto>());

                    // Only ring 0 of each polygon is copied; any further rings, which in WKT are
                    // interior holes, are dropped.
                    for (int parcelPointIndex = 0; parcelPointIndex < polygon.Coordinates[0].Count; parcelPointIndex++)
                    {
                        // WKT positions are x then y, that is longitude at [0] and latitude at
                        // [1], so PointDto receives the [1] value first. Each component is rounded
                        // to six decimals with Math.Round's default to-even midpoint rule; for
                        // example, -97.74312349 becomes -97.743123 and 30.26724451 becomes
                        // 30.267245.
                        ParcelPolygon[ParcelPolygon.Count - 1].Add(new PointDto(
                            Math.Round(polygon.Coordinates[0][parcelPointIndex][1], 6),
                            Math.Round(polygon.Coordinates[0][parcelPointIndex][0], 6)
                        ));
                    }
                }
            }
            // Only the exact text "1" sets IsEntitled. An empty value from DBNull, "0", or any
            // other text, including "True", gives false.
            IsEntitled = dataRow["isEntitled"].ToString() == "1";

            // These must stay last because StaticMapDto is handed this object and the finished
            // ParcelPolygon, so every property above has to be assigned first. Moving these lines
            // earlier would pass a partly filled object. StreetView gets the raw row instead.
            StreetView = new StreetViewDto(dataRow);
            ParcelStaticMap = new StaticMapDto(this, ParcelPolygon);
        }

        /// <summary>
        /// Not backed by any column; the DataRow constructor sets it to false.
        /// </summary>
        public bool Selected { get; set; }
        public string Id { get; set; }

        /// <summary>
        /// Excluded from Newtonsoft serialization, so server code can read it but it never appears
        /// in JSON output.
        /// </summary>
        [JsonIgnore]
        public string RentAndVacancyChartId { get; set; }

        public string SectorId { get; set; }
        public string Sector { get; set; }
        public string Msa { get; set; }
        public string MsaId { get; set; }
        public string EntitlementMsaId { get; set; }
        public string SubmarketId { get; set; }
        public string Submarket { get; set; }
        /// <summary>
        /// Both stay 0.0 when the source column is empty.
        /// </summary>
        public double Lat { get; set; }
        public double Lng { get; set; }
        public string PropertyName { get; set; }
        public string StreetAddress { get; set; }
        public string City { get; set; }

        [JsonIgnore]
        public string CityId { get; set; }

        public string State { get; set; }

        [JsonIgnore]
        public string StateId { get; set; }

        public string Zip { get; set; }

        [JsonIgnore]
        public string ZipId { get; set; }

        public string County { get; set; }

        [JsonIgnore]
        public string CountyId { get; set; }

        public string ParcelNumber { get; set; }
        public string YearBuilt { get; set; }
        public string YearRenovated { get; set; }

        [JsonIgnore]
        public string YearRenovatedId { get; set; }

        public string Floors { get; set; }
        public string Buildings { get; set; }
        public string SizeSqft { get; set; }
        public string AnchorSizeSqft { get; set; }
        public string NonAnchorSizeSqft { get; set; }
        public string SizeUnit { get; set; }
        public string SizeBed { get; set; }
        public string SizeRoom { get; set; }
        public string SizeClimateControlled { get; set; }
        public string SizeNonClimateControlled { get; set; }
        public string SizeRvBoatParking { get; set; }
        public string SizeLihtcUnits { get; set; }
        public string SizeMarketRateUnits { get; set; }
        public string SizeSection8Units { get; set; }
        public string SizeOtherUnits { get; set; }
        public string SizeLotSqft { get; set; }
        public string SizeLotAcre { get; set; }
        public string GrossLeasableArea { get; set; }
        public string BuildingClass { get; set; }
        [JsonIgnore]
        public string BuildingClassId { get; set; }

        public string PropertyType { get; set; }

        [JsonIgnore]
        public string PropertyTypeId { get; set; }

        public string TaxYear { get; set; }

        [JsonIgnore]
        public string TaxYearId { get; set; }

        public string TaxAmount { get; set; }
        public string SalePrice { get; set; }
        public string SalePricePsf { get; set; }
        public string SalePricePerUnit { get; set; }
        public string Vacancy { get; set; }
        public string RentPsf { get; set; }
        public string RentPerUnit { get; set; }
        public string RentClimateControlled { get; set; }
        public string RentNonClimateControlled { get; set; }
        public string EffRentPsf { get; set; }
        public string EffRentPerUnit { get; set; }
        public string SaleDateJulian { get; set; }
        public string Owner { get; set; }
        public string Zoning { get; set; }

        [JsonIgnore]
        public string ZoningId { get; set; }

        public string ManagementCompany { get; set; }
        public string ManagementCompanyPhone { get; set; }
        public string Website { get; set; }
        public string Developer { get; set; }
        public string DeveloperPhone { get; set; }
        public string CapRate { get; set; }
        public string MetroCapRate { get; set; }
        public string AssessedYear { get; set; }

        [JsonIgnore]
        public string AssessedYearId { get; set; }

        public string AssessedValue { get; set; }
        public string AssessedLandValue { get; set; }
        public string AppraisedValue { get; set; }
        public string AppraisedLandValue { get; set; }
        public string Buyer { get; set; }
        public string BuyerPhone { get; set; }
        public string Seller { get; set; }
        public string SellerPhone { get; set; }
        public string BuyerBroker { get; set; }
        public string BuyerBrokerPhone { get; set; }
        public string SellerBroker { get; set; }
        public string SellerBrokerPhone { get; set; }
        public string QualityScore { get; set; }
        public string RentChange { get; set; }
        public string VacancyChange { get; set; }
        public string PrevQuarterYear { get; set; }
        public string PrevQuarterQuarter { get; set; }
        public string ConstructionStatus { get; set; }

        [JsonIgnore]
        public string ConstructionStatusId { get; set; }

        public string ExpectedCompletionDateJulian { get; set; }
        public string ScRecordType { get; set; }
        public string DeedReference { get; set; }
        public string EstimatedGoingInCapRate { get; set; }
        public string PctInterestPurchased { get; set; }
        public string PrimaryCareType { get; set; }
        public string MarketVacancy { get; set; }
        public string MarketRent { get; set; }
        public string MarketRentChange { get; set; }
        public string MarketInventorySf { get; set; }
        public string MarketInventoryUnit { get; set; }
        public string MarketCompletions { get; set; }
        public string MarketOccupiedStock { get; set; }
        public string MarketEffRent { get; set; }
        public string MarketEffRentChang { get; set; }
        public string SubmarketVacancy { get; set; }
        public string SubmarketRent { get; set; }
        public string SubmarketRentChange { get; set; }
        public string SubmarketInventorySf { get; set; }
        public string SubmarketInventoryUnit { get; set; }
        public string SubmarketCompletions { get; set; }
        public string SubmarketOccupiedStock { get; set; }
        public string SubmarketEffRent { get; set; }
        public string SubmarketEffRentChang { get; set; }
        public string PaymentTypes { get; set; }
        public string TaxRemaining { get; set; }
        public string BuyerSellerRelationship { get; set; }
        /// <summary>
        /// Unlike the *Id properties marked JsonIgnore, BuyerSellerRelationshipId and
        /// IsOpportunityZoneId carry no attribute, so they are serialized alongside their display
        /// values.
        /// </summary>
        public string BuyerSellerRelationshipId { get; set; }

        public string LoanLender { get; set; }
        public string LoanAmount { get; set; }
        public string LoanType { get; set; }
        public string LoanTerm { get; set; }
        public string LocationOverview { get; set; }
        public string BuildingImprovements { get; set; }
        public string UtilitiesSewer { get; set; }
        public string UtilitiesWater { get; set; }
        public string CeilingHeight { get; set; }
        public string NumLoadingDocks { get; set; }
        public string HasDriveInDoors { get; set; }
        public string NumDriveInDoors { get; set; }
        public string HasRailDoors { get; set; }
        public string NumRailDoors { get; set; }
        public string IsOpportunityZone { get; set; }
        public string IsOpportunityZoneId { get; set; }

        public string CensusTract { get; set; }
        public string Spaces { get; set; }
        /// <summary>
        /// Holds one inner list per parcel polygon, with that polygon's outer ring as rounded
        /// points; it is empty when the row had no parcelShape.
        /// </summary>
        public List<List<PointDto>> ParcelPolygon { get; set; }

        /// <summary>
        /// Hidden from JSON; the DataRow constructor leaves it as an empty list.
        /// </summary>
        [JsonIgnore]
        public List<List<PointDto>> SubmarketPolygon { get; set; }

        public bool IsEntitled { get; set; }

        /// <summary>
        /// These are internal, so Newtonsoft's default contract skips the helper objects; their
        /// URLs reach JSON only through the public read-through properties below.
        /// </summary>
        internal StreetViewDto StreetView { get; set; }
        internal StaticMapDto ParcelStaticMap { get; set; }
        internal StaticMapDto SubmarketStaticMap { get; set; }

        /// <summary>
        /// These are read-through getters: each access asks the StreetView helper again and nothing
        /// is cached here. A null StreetView, as after the parameterless constructor, makes them
        /// throw NullReferenceException.
        /// </summary>
        public string StreetViewImageThumbnailUrl
        {
            get
            {
                return StreetView.ImageThumbnailUrl;
            }
        }
        public string StreetViewImageUrl
        {
            get
            {
                return StreetView.ImageUrl;
            }
        }
        public string StreetViewMetadataImageUrl
        {
            get
            {
                return StreetView.ImageMetadataUrl;
            }
        }
        /// <summary>
        /// Computed on each access but kept out of JSON by JsonIgnore, unlike the three street-view
        /// URLs above.
        /// </summary>
        [JsonIgnore]
        public string ParcelStaticMapImageUrl
        {
            get
            {
                return ParcelStaticMap.ImageUrl;
            }
        }
        /// <summary>
        /// Same read-through pattern, using SubmarketStaticMap, which must be assigned before this
        /// getter is used.
        /// </summary>
        [JsonIgnore]
        public string SubmarketStaticMapImageUrl
        {
            get
            {
                return SubmarketStaticMap.ImageUrl;
            }
        }
    }
}
