/*
 * Serves two routes under /api/chart: a fixed greeting at the root, and an export that turns a
 * posted chart data table into an Excel file download. The export logs the posted DTO at debug
 * level, passes it to the injected export service, and returns the service's output as the file
 * body, named after the DTO's FileName.
 */
using WeldeVik.Models.ChartDataTable;
using WeldeVik.Services.ChartDataTableExportService;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace WeldeVik.Controllers
{
    [Authorize]
    [Route("/api/chart")]
    public class ChartController : Controller
    {
        private readonly IChartDataTableExportService _chartDataTableExportService;
        private readonly ILogger _logger;

        public ChartController(ILogger<ChartController> logger, IChartDataTableExportService chartDataTableExportService)
        {
            _logger = logger;
            _chartDataTableExportService = chartDataTableExportService;
        }
        
        /// <summary>
        /// [AllowAnonymous] overrides the class-level [Authorize], so both routes answer without
        /// sign-in.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("/api/chart/")]
        public IActionResult GetIndex()
        {
            return Ok("Hello World!!!");
        }

        [AllowAnonymous]
        [HttpPost("/api/chart/export")]
        public IActionResult ChartDataTableExport([FromBody] ChartDataTableDto chartDataTableDto)
        {
            _logger.LogDebug("ChartDataTableExport: {@ChartDataTableDto}", chartDataTableDto);
            return File(_chartDataTableExportService.ChartDataTableToExcel(chartDataTableDto), "application/vnd.ms-excel", chartDataTableDto.FileName);
        }

    }
}
