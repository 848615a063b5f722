/*
 * Reads metroSubmarket-vacancy.json again for every instance created. If the file is missing, the
 * constructor throws.
 */
namespace WeldeVik.Models.HighCharts
{
    /// <summary>
    /// Metro highchart model
    /// </summary>
    public class MetroSubmarketVacancyChart : BaseChart
    {
        public MetroSubmarketVacancyChart()
        {
            ReadConfigFile("./ChartStyles/metroSubmarket-vacancy.json");
        }
    }
}
