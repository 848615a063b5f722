/*
 * Chart options loaded from the sales-transaction-trend valuation theme each time an instance is
 * constructed.
 */
namespace WeldeVik.Models.HighCharts
{
    public class SalesTransactionTrendChart : BaseChart
    {
        public SalesTransactionTrendChart()
        {
            ReadConfigFile(
                "./ChartStyles/highchart-theme-valuation-sales-transaction-trend.json");
        }
    }
}
