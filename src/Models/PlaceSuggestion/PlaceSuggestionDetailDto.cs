/*
 * Carries one place suggestion's details. Description, LocationPolygon and LocationPoint start as
 * "", an empty list and PointDto(0, 0), and NotLogged keeps the polygon out of
 * Destructurama-destructured logs.
 */
using System.Collections.Generic;
using Destructurama.Attributed;

namespace WeldeVik.Models.PlaceSuggestion
{
    public class PlaceSuggestionDetailDto
    {
        public string Id { get; set; }
        public string Source { get; set; }
        public string PlaceType { get; set; }
        public string SectorId { get; set; }
        public string Description { get; set; } = "";
        public ViewPortDto ViewPort { get; set; }
        public string PlaceId { get; set; }
        [NotLogged]
        public List<List<PointDto>> LocationPolygon { get; set; } = new List<List<PointDto>>();
        public PointDto LocationPoint { get; set; } = new PointDto(0, 0);
    }
}
