/*
 * Chart options loaded from the tax-assessed theme file at construction.
 */
namespace WeldeVik.Models.HighCharts
{
    public class TaxHistoryChart : BaseChart
    {
        public TaxHistoryChart()
        {
            ReadConfigFile("./ChartStyles/highchart-theme-tax-assessed.json");
        }
    }
}
