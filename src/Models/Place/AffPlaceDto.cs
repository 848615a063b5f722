/*
 * Holds ten values read from a database row, all kept as strings, for the affordable-housing part
 * of a place detail view. One constructor leaves every property null; the other fills each one
 * from a DataRow, so callers choose between building it by hand and mapping a query result.
 */
using System.Data;

namespace WeldeVik.Models.Place
{
    public class AffPlaceDto
    {
        public AffPlaceDto()
        {
        }
        
        /// <summary>
        /// Each of the ten named columns must exist in the row, or the DataRow indexer throws. A
        /// DBNull value becomes an empty string through ToString, so a missing value arrives as ""
        /// rather than null.
        /// </summary>
        public AffPlaceDto(DataRow dataRow) : this()
        {
            HudIdNumber = dataRow["hudids"].ToString();
            UnitDesignations = dataRow["unitdesignations"].ToString();
            Section8ContractStartJulian = dataRow["sectioneightstartjulian"].ToString();
            Section8ContractEndJulian = dataRow["sectioneightendjulian"].ToString();
            BuildingSubsidies = dataRow["subsidies"].ToString();
            Waitlist = dataRow["waitlist"].ToString();
            WaitlistLength = dataRow["waitlistlength"].ToString();
            MinimumEligibleIncome = dataRow["minincome"].ToString();
            MaximumEligibleIncome = dataRow["maxincome"].ToString();
            HeatSource = dataRow["heatsource"].ToString();
        }

        public string HudIdNumber { get; set; }
        public string UnitDesignations { get; set; }
        public string Section8ContractStartJulian { get; set; }
        public string Section8ContractEndJulian { get; set; }
        public string BuildingSubsidies { get; set; }
        public string Waitlist { get; set; }
        public string WaitlistLength { get; set; }
        public string MinimumEligibleIncome { get; set; }
        public string MaximumEligibleIncome { get; set; }
        public string HeatSource { get; set; }
    }
}
