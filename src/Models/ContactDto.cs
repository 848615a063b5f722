/*
 * Holds one contact as plain strings, filled by setters or copied from a DataRow.
 */
using System.Data;

namespace WeldeVik.Models
{
    public class ContactDto
    {
        public ContactDto()
        {
        }


        /// <summary>
        /// Reads the sc_id, Name, Location, Type and Phone columns; a DBNull cell becomes an empty
        /// string through ToString.
        /// </summary>
        public ContactDto(DataRow dataRow) : this()
        {
            ScId = dataRow["sc_id"].ToString();
            Name = dataRow["Name"].ToString();
            Location = dataRow["Location"].ToString();
            Type = dataRow["Type"].ToString();
            Phone = dataRow["Phone"].ToString();
        }
        
        public string ScId { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public string Type { get; set; }
        public string Phone { get; set; }
    }
}
