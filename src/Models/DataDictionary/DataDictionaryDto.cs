/*
 * Holds data-dictionary terms and derives from them a lookup from key to display text.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace WeldeVik.Models.DataDictionary
{
    public class DataDictionaryDto
    {
        public readonly List<DataDictionaryTermDto> Terms;
        public DataDictionaryDto()
        {
            Terms = new List<DataDictionaryTermDto>();
        }

        /// <summary>
        /// Key "sector" becomes "Sector". Keys that match after this change make ToDictionary
        /// throw, and so does an empty key.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, object> TermsKeyValueLookup => Terms.ToDictionary(t => char.ToUpperInvariant(t.Key[0]) + t.Key.Substring(1), t => (object)t.Text);
    }
}
