/*
 * Contract reading a submarket shape as text, parsing that text into point rings, or returning
 * rings by submarket or point.
 */
using System.Collections.Generic;
using WeldeVik.Models;

namespace WeldeVik.Services.ShapeService
{
    public interface IShapeService
    {
        string GetSubmarketShapeAsString(string submarketId);
        List<List<PointDto>> GetSubmarketPolygonFromString(string shapeAsString);
        List<List<PointDto>> GetSubmarketPolygon(string submarketId);
        List<List<PointDto>> GetZipByPoint(PointDto point);
    }
}
