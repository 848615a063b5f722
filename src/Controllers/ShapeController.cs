/*
 * Serves map shapes to authenticated callers: a POSTed point returns the point rings IShapeService
 * gives for its zip, and an msaId in the path returns the submarket shapes from
 * IShapeCacheService.
 */
using WeldeVik.Models;
using WeldeVik.Services.ShapeService;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace WeldeVik.Controllers
{
    [Authorize]
    [Route("/api/shape")]
    public class ShapeController : Controller
    {

        private readonly ILogger _logger;
        private readonly IShapeService _shapeService;
        private readonly IShapeCacheService _shapeCacheService;

        public ShapeController(ILogger<ShapeController> logger, IShapeService shapeService, IShapeCacheService shapeCacheService)
        {
            _logger = logger;
            _shapeService = shapeService;
            _shapeCacheService = shapeCacheService;
        }

        [Authorize]
        [HttpPost("/api/shape/zip/")]
        public IActionResult GetZipByPoint([FromBody] PointDto point)
        {
            _logger.LogDebug("GetZipByPoint: {@Point}", point);

            return Ok(_shapeService.GetZipByPoint(point));
        }

        [Authorize]
        [HttpGet("/api/shape/submarket/{msaId}")]
        public IActionResult GetSubmarketShapes(string msaId)
        {
            _logger.LogDebug("GetSubmarketShapes: {@MsaId}", msaId);

            return Ok(_shapeCacheService.GetSubmarketShapes(msaId));
        }
    }
}
