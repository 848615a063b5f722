/*
 * Chart whose options come from rentAndVacancyTrend.json, read once for each new instance.
 */
namespace WeldeVik.Models.HighCharts
{
    public class RentAndVacancyTrendChart : BaseChart
    {
        public RentAndVacancyTrendChart()
        {
            ReadConfigFile("./ChartStyles/rentAndVacancyTrend.json");
        }
    }
}
