/*
 * One place suggestion with an id, description and place type. Source is a plain string, separate
 * from the nested Sources enum.
 */
namespace WeldeVik.Models.PlaceSuggestion
{
    public class PlaceSuggestionDto
    {
        public string Id { get; set; }

        public string Description { get; set; }

        public string Source { get; set; }

        public string PlaceType { get; set; }

        public enum Sources
        {
            Dalberex,
            Google
        }
    }
}
