using System.Collections.Generic;

namespace WeldeVik.Util
{
    /// <summary>
    /// Excel number formats for the display format names used by the data dictionary and the chart data tables.
    /// Text formats (formatSaleStatus, yesNoFormat) have no entry; their cells are written as text.
    /// </summary>
    public class XlsFortmatMask
    {
        public Dictionary<string, string> Numberformat { get; } = new Dictionary<string, string>
        {
            { "getNumber", "0" },
            { "getNumberRounded", "#,##0" },
            { "getFormattedNumber", "#,##0.##" },
            { "getDollar", "$#,##0.00" },
            { "getDollarRounded", "$#,##0" },
            // Stored fractions shown as percentages, 0.0725 as 7.3%.
            { "calcPercentToOneDecimal", "0.0%" },
            // Values already in percent, 7.25 as 7.25%.
            { "addPercent", "0.##\"%\"" },
            // Cells hold the worksheet date serial that AddPlaceListTab computes from the Julian day.
            { "getDateFromJulian", "mm/dd/yyyy" }
        };
    }
}
