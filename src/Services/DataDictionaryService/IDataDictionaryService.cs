/*
 * Contract returning the default data dictionary as a single DTO.
 */
using WeldeVik.Models.DataDictionary;

namespace WeldeVik.Services.DataDictionaryService
{
    public interface IDataDictionaryService
    {
        DataDictionaryDto GetDefaultDataDictionary();
    }
}
