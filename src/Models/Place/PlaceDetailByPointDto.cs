/*
 * Links a point to the place detail found there, with its match type.
 */
namespace WeldeVik.Models.Place
{
    public class PlaceDetailByPointDto
    {
        public PointDto Point { get; set; }
        public PlaceDetailDto PlaceDetail { get; set; }
        public string MatchType { get; set; }
    }
}
