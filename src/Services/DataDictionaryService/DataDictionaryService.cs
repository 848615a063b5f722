using System.IO;
using Newtonsoft.Json;
using WeldeVik.Models.DataDictionary;

namespace WeldeVik.Services.DataDictionaryService
{
    /// <summary>
    /// The default data dictionary, read from the data file shipped with the program on each call, so every
    /// caller gets its own copy to change.
    /// </summary>
    public class DataDictionaryService : IDataDictionaryService
    {
        public DataDictionaryDto GetDefaultDataDictionary()
        {
            return JsonConvert.DeserializeObject<DataDictionaryDto>(File.ReadAllText("./Data/dataDictionary.json"));
        }
    }
}
