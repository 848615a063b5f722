/*
 * Holds one row of cap-rate analysis figures for a sale, copied out of a DataRow whose column
 * names match the properties. Every value except HasCapRate stays a string, so the text that each
 * cell's ToString gives is kept as is, with no parsing or rounding. The parameterless constructor
 * leaves every string null, for callers that fill the properties themselves.
 */
using System;
using System.Data;

namespace WeldeVik.Models.Sale
{ 
    public class CapRateAnalysisDto
    {
        public CapRateAnalysisDto()
        {
        }
        /// <summary>
        /// Each indexer lookup throws ArgumentException if the row's table lacks that column, so
        /// the query feeding this constructor must return all 30 columns. A DBNull cell becomes an
        /// empty string through ToString, not null.
        /// </summary>
        public CapRateAnalysisDto(DataRow dataRow) : this()
        {
            NraSf = dataRow["NraSF"].ToString();
            NraUnit = dataRow["NraUnit"].ToString();
            PotentialRevenue = dataRow["PotentialRevenue"].ToString();
            VacancyLoss = dataRow["VacancyLoss"].ToString();
            EffectRentRev = dataRow["EffectRentRev"].ToString();
            TotalExpenses = dataRow["TotalExpenses"].ToString();
            TotalExpensesFt = dataRow["TotalExpensesFt"].ToString();
            ExpReimburse = dataRow["ExpReimburse"].ToString();
            FreeRent = dataRow["FreeRent"].ToString();
            FreeRentFt = dataRow["FreeRentFt"].ToString();
            FreeRentUnit = dataRow["FreeRentUnit"].ToString();
            CreditLoss = dataRow["CreditLoss"].ToString();
            CreditLossPct = dataRow["CreditLossPct"].ToString();
            AddIncome = dataRow["AddIncome"].ToString();
            AddIncomeFt = dataRow["AddIncomeFt"].ToString();
            AddIncomeUnit = dataRow["AddIncomeUnit"].ToString();
            GrossRevenue = dataRow["GrossRevenue"].ToString();
            Capex = dataRow["Capex"].ToString();
            CapexFt = dataRow["CapexFt"].ToString();
            CapexUnit = dataRow["CapexUnit"].ToString();
            NetOperatingIncome = dataRow["NetOperatingIncome"].ToString();
            GoingInCapRate = dataRow["GoingInCapRate"].ToString();
            TaCapRate = dataRow["TaCapRate"].ToString();
            RptCapRate = dataRow["RptCapRate"].ToString();
                VacancyRate = dataRow["VacancyRate"].ToString();
            SaleDateYear = dataRow["SaleDateYear"].ToString();
            SaleDateQuarter = dataRow["SaleDateQuarter"].ToString();
            ExpReimburseFt = dataRow["ExpReimburseFt"].ToString();
            TotalExpensesRatio = dataRow["TotalExpensesRatio"].ToString();
            // This is the only converted column: a DBNull cell makes Convert.ToBoolean throw
            // InvalidCastException, and the whole row fails to load. A numeric cell maps zero to
            // false and any other number to true, and the text "True" or "False" parses.
            HasCapRate = Convert.ToBoolean(dataRow["HasCapRate"]);
        }
        
        /// <summary>
        /// The string properties hold cell text exactly as ToString produced it, so number
        /// formatting follows the cell's type and the current culture, and an empty string marks a
        /// null cell.
        /// </summary>
        public String NraSf { get; set; }
        public String NraUnit { get; set; }
        public String PotentialRevenue { get; set; }
        public String VacancyLoss { get; set; }
        public String EffectRentRev { get; set; }
        public String TotalExpenses { get; set; }
        public String TotalExpensesFt { get; set; }
        public String ExpReimburse { get; set; }
        public String FreeRent { get; set; }
        public String FreeRentFt { get; set; }
        public String FreeRentUnit { get; set; }
        public String CreditLoss { get; set; }
        public String CreditLossPct { get; set; }
        public String AddIncome { get; set; }
        public String AddIncomeFt { get; set; }
        public String AddIncomeUnit { get; set; }
        public String GrossRevenue { get; set; }
        public String Capex { get; set; }
        public String CapexFt { get; set; }
        public String CapexUnit { get; set; }
        public String NetOperatingIncome { get; set; }
        public String GoingInCapRate { get; set; }
        public String TaCapRate { get; set; }
        public String RptCapRate { get; set; }
        public String VacancyRate { get; set; }
        public String SaleDateYear { get; set; }
        public String SaleDateQuarter { get; set; }
        public String ExpReimburseFt { get; set; }
        public String TotalExpensesRatio { get; set; }
        public bool HasCapRate { get; set; }
    }
}
