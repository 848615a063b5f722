/*
 * Reads its cap-rate theme JSON on construction, relative to the working directory.
 */
namespace WeldeVik.Models.HighCharts
{
    public class CapRateTrendChart : BaseChart
    {
        public CapRateTrendChart()
        {
            ReadConfigFile("./ChartStyles/highchart-theme-valuation-cap-rate.json");
        }
    }
}
