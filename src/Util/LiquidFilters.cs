using System;
using System.Globalization;

namespace WeldeVik.Util
{
    /// <summary>
    /// Display formats, registered as DotLiquid filters for the report templates and called by name from
    /// ReportSummaryDto and ReportService. Each takes the stored text and returns it formatted; a value that
    /// is empty or not a number is returned as it came.
    /// </summary>
    public static class LiquidFilters
    {
        private static readonly CultureInfo UsCulture = CultureInfo.GetCultureInfo("en-US");

        private static string FormatDecimal(string input, Func<decimal, string> format)
        {
            return decimal.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out var value) ? format(value) : input;
        }

        public static string GetNumber(string input)
        {
            return FormatDecimal(input, value => value.ToString("0.##", UsCulture));
        }

        public static string GetNumberRounded(string input)
        {
            return FormatDecimal(input, value => value.ToString("#,##0", UsCulture));
        }

        public static string GetFormattedNumber(string input)
        {
            return FormatDecimal(input, value => value.ToString("#,##0.##", UsCulture));
        }

        public static string GetDollar(string input)
        {
            return FormatDecimal(input, value => value.ToString("$#,##0.00", UsCulture));
        }

        public static string GetDollarRounded(string input)
        {
            return FormatDecimal(input, value => value.ToString("$#,##0", UsCulture));
        }

        /// <summary>
        /// A stored fraction as a percentage with one decimal: 0.0725 becomes 7.3%.
        /// </summary>
        public static string CalcPercentToOneDecimal(string input)
        {
            return FormatDecimal(input, value => (value * 100).ToString("0.0", UsCulture) + "%");
        }

        /// <summary>
        /// A value already in percent gets its sign: 7.25 becomes 7.25%.
        /// </summary>
        public static string AddPercent(string input)
        {
            return FormatDecimal(input, value => value.ToString("0.##", UsCulture) + "%");
        }

        /// <summary>
        /// A Julian day number as a date, the same day count that ReportService shifts into a worksheet date:
        /// 2415020 is 12/31/1899.
        /// </summary>
        public static string GetDateFromJulian(string input)
        {
            return int.TryParse(input, out var julianDay)
                ? new DateTime(1899, 12, 30).AddDays(julianDay - 2415019).ToString("MM/dd/yyyy", UsCulture)
                : input;
        }

        public static string FormatSaleStatus(string input)
        {
            switch ((input ?? "").ToUpperInvariant())
            {
                case "S":
                    return "Sold";
                case "L":
                    return "Listed";
                default:
                    return input;
            }
        }

        public static string YesNoFormat(string input)
        {
            switch ((input ?? "").ToLowerInvariant())
            {
                case "1":
                case "true":
                case "y":
                    return "Yes";
                case "0":
                case "false":
                case "n":
                    return "No";
                default:
                    return input;
            }
        }
    }
}
