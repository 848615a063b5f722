/*
 * Loads chart options from a JSON file into an untyped object. Each chart subclass picks its file
 * in its constructor.
 */
using System.IO;
using Newtonsoft.Json;

namespace WeldeVik.Models.HighCharts
{
    public class BaseChart
    {
        public void ReadConfigFile(string configFile)
        {
            using (var sr = new StreamReader(configFile))
            {
                ChartOptions = JsonConvert.DeserializeObject(sr.ReadToEnd());
            }
        }

        public object ChartOptions { get; set; }
    }
}
