// Stand-in for the Terradue.GeoJson package, which is not served: the members the program calls, with WKT parsed by NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.IO;

namespace Terradue.GeoJson.Geometry
{
    public abstract class GeometryObject
    {
    }

    /// <summary>
    /// Coordinates[ring][point][axis]: ring 0 is the outer ring, axis 0 is x (longitude) and axis 1 is y (latitude).
    /// </summary>
    public class Polygon : GeometryObject
    {
        public Polygon(NetTopologySuite.Geometries.Polygon polygon)
        {
            Coordinates = new[] { polygon.ExteriorRing }.Concat(polygon.InteriorRings)
                .Select(ring => ring.Coordinates.Select(c => new[] { c.X, c.Y }).ToList())
                .ToList();
        }

        public List<List<double[]>> Coordinates { get; }
    }

    public class MultiPolygon : GeometryObject
    {
        public MultiPolygon(NetTopologySuite.Geometries.MultiPolygon multiPolygon)
        {
            Polygons = multiPolygon.Geometries.Select(g => new Polygon((NetTopologySuite.Geometries.Polygon) g)).ToList();
        }

        public List<Polygon> Polygons { get; }
    }

    public static class WktExtensions
    {
        public static GeometryObject WktToGeometry(this string wkt)
        {
            var geometry = new WKTReader().Read(wkt);
            switch (geometry)
            {
                case NetTopologySuite.Geometries.MultiPolygon multiPolygon:
                    return new MultiPolygon(multiPolygon);
                case NetTopologySuite.Geometries.Polygon polygon:
                    return new Polygon(polygon);
                default:
                    throw new NotSupportedException("Unsupported geometry type: " + geometry.GeometryType);
            }
        }
    }
}
