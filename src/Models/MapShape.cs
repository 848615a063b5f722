using System.Collections.Generic;

namespace WeldeVik.Models
{

    /// <summary>
    /// DTO use to pass the polygon to the Javascript Api
    /// </summary>
    public class MapShape
    {

        /// <summary>
        /// Polygon starts out empty so callers can add rings without a null check. Each inner list
        /// is one ring of points.
        /// </summary>
        public MapShape()
        {
            Polygon = new List<List<PointDto>>();

        }

        public string Name { get; set; }
        public List<List<PointDto>> Polygon { get; set; }
    }
}
