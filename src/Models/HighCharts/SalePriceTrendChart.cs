/*
 * Chart options loaded from the sales-price-trend valuation theme at construction.
 */
namespace WeldeVik.Models.HighCharts
{
    public class SalePriceTrendChart : BaseChart
    {
        public SalePriceTrendChart()
        {
            ReadConfigFile("./ChartStyles/highchart-theme-valuation-sales-price-trend.json");
        }
    }
}
