/*
 * Reads submarket and zip outlines from the database as WKT text and converts them to rings of
 * points. Only the outer ring of each polygon is kept, and each x,y pair is swapped so latitude
 * comes first. A missing row or an empty shape gives an empty list rather than an error.
 */
using System.Collections.Generic;
using System.Data;
using DotLiquid;
using Terradue.GeoJson.Geometry;
using WeldeVik.Models;
using WeldeVik.Services.DatabaseQueryService;

namespace WeldeVik.Services.ShapeService
{
    /// <summary>
    /// Outlines from the database, read as WKT and turned into lists of rings of lat/lng points.
    /// </summary>
    public class ShapeService : IShapeService
    {
        private readonly IDatabaseQueryService _databaseQueryService;

        public ShapeService(IDatabaseQueryService databaseQueryService)
        {
            _databaseQueryService = databaseQueryService;
        }

        public string GetSubmarketShapeAsString(string submarketId)
        {
            DataTable dataTable = _databaseQueryService.ExecuteQuery("./Sql/getSubmarketShapeById.sql", Hash.FromAnonymousObject(new { submarketId }));
            // Only the first row is used; no row gives an empty string.
            return dataTable.Rows.Count > 0 ? dataTable.Rows[0]["shape"].ToString() : "";
        }

        /// <summary>
        /// One list of points per polygon of a WKT MULTIPOLYGON, outer rings only; WKT gives x (longitude) before y
        /// (latitude).
        /// </summary>
        public List<List<PointDto>> GetSubmarketPolygonFromString(string shapeAsString)
        {
            var polygonList = new List<List<PointDto>>();
            if (string.IsNullOrEmpty(shapeAsString))
            {
                return polygonList;
            }

            // The cast needs MULTIPOLYGON text: a plain POLYGON parses to a Polygon and the cast
            // throws InvalidCastException, and other geometry types throw NotSupportedException
            // while parsing.
            var multiPolygon = (MultiPolygon) shapeAsString.WktToGeometry();
            foreach (var polygon in multiPolygon.Polygons)
            {
                var points = new List<PointDto>();
                // Index 0 is the outer ring, so holes are dropped; WKT rings are closed, so the
                // last point repeats the first.
                foreach (var coordinate in polygon.Coordinates[0])
                {
                    // The y value goes first: the WKT pair -97.74 30.27 becomes a point with 30.27
                    // first and -97.74 second.
                    points.Add(new PointDto(coordinate[1], coordinate[0]));
                }
                polygonList.Add(points);
            }
            return polygonList;
        }

        public List<List<PointDto>> GetSubmarketPolygon(string submarketId)
        {
            return GetSubmarketPolygonFromString(GetSubmarketShapeAsString(submarketId));
        }

        public List<List<PointDto>> GetZipByPoint(PointDto point)
        {
            DataTable dataTable = _databaseQueryService.ExecuteQuery("./Sql/getZipByPoint.sql", Hash.FromAnonymousObject(new { lat = point.Lat, lng = point.Lng }));
            return dataTable.Rows.Count > 0 ? GetSubmarketPolygonFromString(dataTable.Rows[0]["shape"].ToString()) : new List<List<PointDto>>();
        }
    }
}
