/*
 * Maps one sale record from a DataRow into string properties. It nests a cap-rate analysis built
 * from the same row and holds lists of contacts and tenants that the row does not fill. The Has*
 * properties tell a view which sale blocks have content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace WeldeVik.Models.Sale
{
    public class SaleDto
    {
        /// <summary>
        /// All three children are created here, so the Has* getters can run on an instance built by
        /// hand.
        /// </summary>
        public SaleDto()
        {
            CapRateAnalysis = new CapRateAnalysisDto();
            Contacts = new List<ContactDto>();
            Tenants = new List<TenantDto>();
        }

        /// <summary>
        /// Each named column must exist in the row or the indexer throws, and a DBNull value
        /// becomes "". The column names use mixed spelling styles and are used exactly as written.
        /// </summary>
        public SaleDto(DataRow dataRow) : this()
        {
            Id = dataRow["Id"].ToString();
            ScId = dataRow["ScId"].ToString();
            SaleDateJulian = dataRow["SaleDateJulian"].ToString();
            SalePrice = dataRow["SALE_PRICE"].ToString();
            Vacancy = dataRow["VACANCY_AT_TIME_OF_SALE"].ToString();
            CommentsFinancingDetail = dataRow["CMNTS_FINANCING_DETAIL"].ToString();
            CommentsSaleDetail = dataRow["CMNTS_SALE_DETAIL"].ToString();
            PricePerUnitOfMeasure = dataRow["PRICE_PER_UNIT_OF_MEASURE"].ToString();
            PricePerSqft = dataRow["pricePerSqft"].ToString();
            PricePerUnit = dataRow["pricePerUnit"].ToString();
            BuyerSellerRelationship = dataRow["buyersellerrelationship"].ToString();
            DeedReference = dataRow["deed_reference"].ToString();
            DocNumber = dataRow["DocNumber"].ToString();
            EstimatedGoingInCapRate = dataRow["GoingInCapRate"].ToString();
            InterestPurchased = dataRow["PCT_INTEREST_PURCHASED"].ToString();
            MarketConditions = dataRow["Story"].ToString();
            ScRecordType = dataRow["ScRecordType"].ToString();

            // This replaces the empty analysis from this() with one read from the same row. The
            // row must therefore also carry whatever columns that constructor needs.
            CapRateAnalysis = new CapRateAnalysisDto(dataRow);
        }

        public string Id { get; set; }
        public string ScId { get; set; }

        public string PricePerUnitOfMeasure { get; set; }
        public string CommentsFinancingDetail { get; set; }
        public string CommentsSaleDetail { get; set; }
        public string SaleDateJulian { get; set; }
        public string SalePrice { get; set; }
        public string Vacancy { get; set; }
        public string PricePerSqft { get; set; }
        public string PricePerUnit { get; set; }

        public CapRateAnalysisDto CapRateAnalysis { get; set; }
        /// <summary>
        /// Contacts and Tenants are not read from the row. They stay empty unless a caller fills
        /// them, so HasSaleContacts and HasSaleTenants start out false.
        /// </summary>
        public List<ContactDto> Contacts { get; set; }
        public List<TenantDto> Tenants { get; set; }

        public string BuyerSellerRelationship { get; set; }
        public string DeedReference { get; set; }
        public string DocNumber { get; set; }
        public string EstimatedGoingInCapRate { get; set; }
        public string InterestPurchased { get; set; }
        public string MarketConditions { get; set; }
        public string ScRecordType { get; set; }

        public bool HasCapRate
        {
            get
            {
                return CapRateAnalysis.HasCapRate;
            }
        }

        public bool HasSaleContacts
        {
            get
            {
                return Contacts.Any();
            }
        }

        public bool HasFinancialDetails
        {
            get
            {
                // True when either comment field has text. Price and date fields do not count
                // here.
                return !string.IsNullOrEmpty(CommentsSaleDetail) ||
                       !string.IsNullOrEmpty(CommentsFinancingDetail);
            }
        }
        
        public bool HasSaleTenants
        {
            get
            {
                return Tenants.Any();
            }
        }

        public bool HasMarketConditions
        {
            get
            {
                return !string.IsNullOrEmpty(MarketConditions);
            }
        }
    }
}
