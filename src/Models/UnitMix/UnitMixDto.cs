/*
 * Carries one unit-mix line for a property, read column by column from a DataRow into string
 * properties. A DBNull cell becomes an empty string, and a missing column throws
 * ArgumentException.
 */
using System;
using System.Data;

namespace WeldeVik.Models.UnitMix
{
    public class UnitMixDto
    {
        public UnitMixDto()
        {
        }
        public UnitMixDto(DataRow dataRow) : this()
        {
            Label = dataRow["Label"].ToString();
            Units = dataRow["Units"].ToString();
            AvgSf = dataRow["AvgSF"].ToString();
            LowRent = dataRow["LowRent"].ToString();
            HighRent = dataRow["HighRent"].ToString();
            AvgRent = dataRow["AvgRent"].ToString();
            EffRentPsf = dataRow["EffRentPSF"].ToString();
            AvgRentPsf = dataRow["AvgRentPSF"].ToString();
            SizePct = dataRow["SizePct"].ToString();
            IncreasePct = dataRow["IncreasePct"].ToString();
            ScheduledIncrease = dataRow["ScheduledIncrease"].ToString();
            Sorder = dataRow["Sorder"].ToString();
            Id = dataRow["Id"].ToString();
        }

        /// <summary>
        /// The column keys in UnitMixMetaDataDto are these property names with a lower-case first
        /// letter ("avgSf" for AvgSf), and values are read by that name. An empty string there
        /// counts as no value.
        /// </summary>
        public String Label { get; set; }
        public String Units { get; set; }
        public String AvgSf { get; set; }
        public String LowRent { get; set; }
        public String HighRent { get; set; }
        public String AvgRent { get; set; }
        public String EffRentPsf { get; set; }
        public String AvgRentPsf { get; set; }
        public String SizePct { get; set; }
        public String IncreasePct { get; set; }
        public String ScheduledIncrease { get; set; }
        public String Sorder { get; set; }
        public String Id { get; set; }
    }
}
