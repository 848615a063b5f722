/*
 * Holds one submarket's composite score and five metric groups, each with a value, rank,
 * percentile and date label, copied from a single DataRow. The row constructor turns every cell
 * into text and parses numeric ones with int.Parse or double.Parse, so those columns must hold
 * numbers. Three columns (NumSubmarketsFenrelor, CompositeScoreZionsRank,
 * CompositeScoreZionsPercentile) may be empty and then leave their nullable properties null. When
 * serialized with Newtonsoft, SubmarketId is left out.
 */
using System.Data;
using Newtonsoft.Json;

namespace WeldeVik.Models
{
    public class PreflightMarketMonitorDto
    {
        public PreflightMarketMonitorDto()
        {
        }

        /// <summary>
        /// Parses in column order; the first cell that is missing or not parseable throws out of
        /// the constructor, so no object is returned.
        /// </summary>
        public PreflightMarketMonitorDto(DataRow dataRow) : this()
        {
            MsaName = dataRow["MsaName"].ToString();
            SubmarketName = dataRow["SubmarketName"].ToString();
            SubmarketId = dataRow["SubmarketId"].ToString();
            // A DBNull cell turns into an empty string, which int.Parse rejects with a
            // FormatException, so this column must never be null.
            NumSubmarkets = int.Parse(dataRow["NumSubmarkets"].ToString());
            // Empty or DBNull cells skip the parse and leave the nullable property null; a value
            // such as "12" becomes 12.
            if (!string.IsNullOrEmpty(dataRow["NumSubmarketsFenrelor"].ToString())) {
                NumSubmarketsFenrelor = int.Parse(dataRow["NumSubmarketsFenrelor"].ToString());
            }
            NumSubmarketsMsa = int.Parse(dataRow["NumSubmarketsMsa"].ToString());
            // Ranks must be whole numbers; a cell text like "3.5" fails int.Parse.
            CompositeScoreNationalRank = int.Parse(dataRow["CompositeScoreNationalRank"].ToString());
            if (!string.IsNullOrEmpty(dataRow["CompositeScoreZionsRank"].ToString()))
            {
                CompositeScoreZionsRank = int.Parse(dataRow["CompositeScoreZionsRank"].ToString());
            }
            CompositeScoreMsaRank = int.Parse(dataRow["CompositeScoreMsaRank"].ToString());
            // The cell is turned to text and back with double.Parse, both under the current
            // culture, so a numeric column round-trips; a text column must use that culture's
            // decimal separator.
            CompositeScore = double.Parse(dataRow["CompositeScore"].ToString());
            CompositeScoreNationalPercentile = double.Parse(dataRow["CompositeScoreNationalPercentile"].ToString());
            if (!string.IsNullOrEmpty(dataRow["CompositeScoreZionsPercentile"].ToString()))
            {
                CompositeScoreZionsPercentile = double.Parse(dataRow["CompositeScoreZionsPercentile"].ToString());
            }
            CompositeScoreMsaPercentile = double.Parse(dataRow["CompositeScoreMsaPercentile"].ToString());
            EffectiveRentGrowth1Year = double.Parse(dataRow["EffectiveRentGrowth1Year"].ToString());
            // The column name is all lower case; DataColumnCollection name lookup falls back to a
            // case-insensitive match when no exact one exists.
            EffectiveRentGrowth1YearRank = int.Parse(dataRow["effectiverentgrowth1yearrank"].ToString());
            EffectiveRentGrowth1YearPercentile = double.Parse(dataRow["EffectiveRentGrowth1YearPercentile"].ToString());
            // Date labels are kept as raw text and not parsed, so any format in the row passes
            // through.
            EffectiveRentGrowth1YearDateLabel = dataRow["EffectiveRentGrowth1YearDateLabel"].ToString();
            Vacancy = double.Parse(dataRow["Vacancy"].ToString());
            VacancyRank = int.Parse(dataRow["VacancyRank"].ToString());
            VacancyPercentile = double.Parse(dataRow["VacancyPercentile"].ToString());
            VacancyDateLabel = dataRow["VacancyDateLabel"].ToString();
            InventoryGrowth2Year = double.Parse(dataRow["InventoryGrowth2Year"].ToString());
            InventoryGrowth2YearRank = int.Parse(dataRow["InventoryGrowth2YearRank"].ToString());
            InventoryGrowth2YearPercentile = double.Parse(dataRow["InventoryGrowth2YearPercentile"].ToString());
            InventoryGrowth2YearDateLabel = dataRow["InventoryGrowth2YearDateLabel"].ToString();
            ValueChangeStDev3Year = double.Parse(dataRow["ValueChangeStDev3Year"].ToString());
            // Another casing mismatch in the column name, resolved by the same case-insensitive
            // lookup.
            ValueChangeStDev3YearRank = int.Parse(dataRow["Valuechangestdev3YearRank"].ToString());
            ValueChangeStDev3YearPercentile = double.Parse(dataRow["ValueChangeStDev3YearPercentile"].ToString());
            ValueChangeStDev3YearDateLabel = dataRow["ValueChangeStDev3YearDateLabel"].ToString();
            EffectiveRevenueGrowth2Year = double.Parse(dataRow["EffectiveRevenueGrowth2Year"].ToString());
            EffectiveRevenueGrowth2YearRank = int.Parse(dataRow["EffectiveRevenueGrowth2YearRank"].ToString());
            EffectiveRevenueGrowth2YearPercentile = double.Parse(dataRow["EffectiveRevenueGrowth2YearPercentile"].ToString());
            EffectiveRevenueGrowth2YearDateLabel = dataRow["EffectiveRevenueGrowth2YearDateLabel"].ToString();
        }

        public string MsaName { get; set; }
        public string SubmarketName { get; set; }
        /// <summary>
        /// Newtonsoft skips this property when serializing, so the id stays on the server object
        /// but is absent from JSON output.
        /// </summary>
        [JsonIgnore]
        public string SubmarketId { get; set; }
        public int NumSubmarkets { get; set; }
        /// <summary>
        /// Null when the source cell was empty; unlike NumSubmarkets and NumSubmarketsMsa, it has
        /// no required value.
        /// </summary>
        public int? NumSubmarketsFenrelor { get; set; }

        public int NumSubmarketsMsa
        {
            get; set;
        }

        public int CompositeScoreNationalRank
        {
            get; set;
        }

        /// <summary>
        /// Nullable like the Zions percentile below, because its column may be empty.
        /// </summary>
        public int? CompositeScoreZionsRank
        {
            get; set;
        }

        public int CompositeScoreMsaRank
        {
            get; set;
        }

        public double CompositeScore
        {
            get; set;
        }

        public double CompositeScoreNationalPercentile
        {
            get; set;
        }

        public double? CompositeScoreZionsPercentile
        {
            get; set;
        }

        public double CompositeScoreMsaPercentile
        {
            get; set;
        }

        public double EffectiveRentGrowth1Year
        {
            get; set;
        }

        public int EffectiveRentGrowth1YearRank
        {
            get; set;
        }

        public double EffectiveRentGrowth1YearPercentile
        {
            get; set;
        }

        public string EffectiveRentGrowth1YearDateLabel
        {
            get; set;
        }

        public double Vacancy
        {
            get; set;
        }

        public int VacancyRank
        {
            get; set;
        }

        public double VacancyPercentile
        {
            get; set;
        }

        public string VacancyDateLabel
        {
            get; set;
        }

        public double InventoryGrowth2Year
        {
            get; set;
        }

        public int InventoryGrowth2YearRank
        {
            get; set;
        }

        public double InventoryGrowth2YearPercentile
        {
            get; set;
        }

        public string InventoryGrowth2YearDateLabel
        {
            get; set;
        }

        public double ValueChangeStDev3Year
        {
            get; set;
        }

        public int ValueChangeStDev3YearRank
        {
            get; set;
        }

        public double ValueChangeStDev3YearPercentile
        {
            get; set;
        }

        public string ValueChangeStDev3YearDateLabel
        {
            get; set;
        }

        public double EffectiveRevenueGrowth2Year
        {
            get; set;
        }

        public int EffectiveRevenueGrowth2YearRank
        {
            get; set;
        }

        public double EffectiveRevenueGrowth2YearPercentile
        {
            get; set;
        }

        public string EffectiveRevenueGrowth2YearDateLabel
        {
            get; set;
        }
    }
}
