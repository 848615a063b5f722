/*
 * Contract returning a submarket's polygon as point rings, or the MapShape list for an msa.
 */
using System.Collections.Generic;
using WeldeVik.Models;

namespace WeldeVik.Services.ShapeService
{
    public interface IShapeCacheService
    {
        List<List<PointDto>> GetSubmarketPolygon(string submarketId);
        List<MapShape> GetSubmarketShapes(string msa);
    }
}
