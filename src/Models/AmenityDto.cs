/*
 * Holds one amenity record as strings, filled either through setters or from a DataRow whose Id,
 * amenities and amenitiesDescription columns must all exist.
 */
using System.Data;

namespace WeldeVik.Models
{
    public class AmenityDto
    {
        public AmenityDto()
        {
        }


        public AmenityDto(DataRow dataRow) : this()
        {
            Id = dataRow["Id"].ToString();
            Amenities = dataRow["amenities"].ToString();
            AmenitiesDescription = dataRow["amenitiesDescription"].ToString();
        }
        
        public string Id { get; set; }
        public string Amenities { get; set; }
        public string AmenitiesDescription { get; set; }

    }
}
