/*
 * Caches submarket outlines in the memory cache with no expiration set, so an entry stays until
 * the cache evicts it. A single outline comes through ShapeService, and a metro's named outlines
 * come from querying every submarket shape of that metro and parsing each one.
 */
using System.Collections.Generic;
using System.Data;
using DotLiquid;
using Microsoft.Extensions.Caching.Memory;
using WeldeVik.Models;
using WeldeVik.Services.DatabaseQueryService;

namespace WeldeVik.Services.ShapeService
{
    /// <summary>
    /// Keeps submarket outlines in the memory cache, since every place row of a search asks for its submarket's.
    /// </summary>
    public class ShapeCacheService : IShapeCacheService
    {
        private readonly IMemoryCache _cache;
        private readonly IShapeService _shapeService;
        private readonly IDatabaseQueryService _databaseQueryService;

        public ShapeCacheService(IMemoryCache cache, IShapeService shapeService, IDatabaseQueryService databaseQueryService)
        {
            _cache = cache;
            _shapeService = shapeService;
            _databaseQueryService = databaseQueryService;
        }

        public List<List<PointDto>> GetSubmarketPolygon(string submarketId)
        {
            // An empty result for an unknown id is cached too, so a shape added later is not seen
            // while the entry stays.
            return _cache.GetOrCreate("SubmarketPolygon:" + submarketId, entry => _shapeService.GetSubmarketPolygon(submarketId));
        }

        /// <summary>
        /// The named outlines of a metro's submarkets.
        /// </summary>
        public List<MapShape> GetSubmarketShapes(string msa)
        {
            return _cache.GetOrCreate("SubmarketShapes:" + msa, entry =>
            {
                var mapShapes = new List<MapShape>();
                // The argument is passed under the name msaId; DatabaseQueryService binds
                // parameters by hash key, so that is the name the query sees.
                DataTable dataTable = _databaseQueryService.ExecuteQuery("./Sql/getSubmarketShapesByMsaId.sql", Hash.FromAnonymousObject(new { msaId = msa }));
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    mapShapes.Add(new MapShape
                    {
                        Name = dataRow["name"].ToString(),
                        Polygon = _shapeService.GetSubmarketPolygonFromString(dataRow["shape"].ToString())
                    });
                }
                return mapShapes;
            });
        }
    }
}
