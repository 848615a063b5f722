namespace WeldeVik.Models
{

    /// <summary>
    /// Used to hold the MapLibre lat/lng
    /// </summary>
    public class PointDto
    {
        /// <summary>
        /// Latitude comes first, then longitude, matching the Lat and Lng properties.
        /// </summary>
        public PointDto(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }
        public double Lng { get; set; }

    }
}
