/*
 * Reads metroSubmarket.json on construction, relative to the working directory. A missing file
 * makes the constructor throw.
 */
namespace WeldeVik.Models.HighCharts
{
    /// <summary>
    /// Metro highchart model
    /// </summary>
    public class MetroSubmarketChart : BaseChart
    {
        public MetroSubmarketChart()
        {
            ReadConfigFile("./ChartStyles/metroSubmarket.json");
        }
    }
}
