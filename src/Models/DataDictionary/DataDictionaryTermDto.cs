/*
 * Describes one data-dictionary term: its key and text, plus display settings such as format,
 * alignment, width, sorting, filtering and visibility.
 */
namespace WeldeVik.Models.DataDictionary
{
    public class DataDictionaryTermDto
    {
        public string Id { get; set; }

        public string Group { get; set; }

        public bool Visible { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// DataDictionaryDto capitalizes this key's first character to build its lookup.
        /// </summary>
        public string Key { get; set; }

        public string Format { get; set; }

        public string Align { get; set; }

        public bool Sortable { get; set; }

        public string FilterType { get; set; }

        public string Width { get; set; }

        public bool AddLink { get; set; }
    }
}
