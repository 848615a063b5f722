/*
 * Turns a chart's data table into an Excel workbook and returns the file bytes. Column labels form
 * a header row styled by the report service, data rows follow it, and an optional bold title sits
 * in row 3 above them. The report service then adds its logo and an extra about tab before the
 * package is serialized and disposed.
 */
using WeldeVik.Models.ChartDataTable;
using WeldeVik.Util;
using WeldeVik.Services.ReportService;
using OfficeOpenXml;
using OfficeOpenXml.Drawing.Vml;
using OfficeOpenXml.Table.PivotTable;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;


namespace WeldeVik.Services.ChartDataTableExportService
{
    public class ChartDataTableExportService : IChartDataTableExportService
    {
        private readonly ILogger _logger;
        private readonly IReportService _reportService;

        public ChartDataTableExportService(IReportService reportService, ILogger<ChartDataTableExportService> logger)
        {
            _logger = logger;
            _reportService = reportService;
        }


        public byte[] ChartDataTableToExcel(ChartDataTableDto chartDataTableDto)
        {
            var xlsFortmatMask = new XlsFortmatMask();

            // Create an Excel package
            var excelPackage = new ExcelPackage(); 
            var worksheet = excelPackage.Workbook.Worksheets.Add(chartDataTableDto.TabName);

            // The header goes in row 3, or in row 5 when a title is present, leaving rows 3 and 4
            // for the title and a gap.
            var topRow = 3;
            if (!string.IsNullOrEmpty(chartDataTableDto.ChartTitle))
            {
                topRow++;
                topRow++;
            }


           
            var x = 0;
            foreach (var aColumn in chartDataTableDto.Columns)
            {
                x++;
                worksheet.Cells[topRow, x].Value = aColumn.Label;
                if (aColumn.Format != null
                    && xlsFortmatMask.Numberformat.ContainsKey(aColumn.Format))
                {
                    // Formats only the column's data cells, from the row below the header down by
                    // Rows.Count, e.g. header row 5 with 10 rows covers rows 6 to 15; unknown
                    // format keys are left unformatted.
                    worksheet.Cells[topRow + 1, x, topRow + chartDataTableDto.Rows.Count, x].Style.Numberformat.Format = xlsFortmatMask.Numberformat[aColumn.Format];
                }

            }

           _reportService.StyleHeaderRow(ref worksheet, topRow, 1, chartDataTableDto.Columns.Count);

            
            // Add the cell values
            foreach (var aCurrentRow in chartDataTableDto.Rows)
            {
                topRow++;
                x = 0;

                foreach (var celValue in aCurrentRow)
                {
                    x++;
                    worksheet.Cells[topRow, x].Value = celValue;
                }

            }
            
            // Runs before the title is written, so the title's width does not widen column 1.
            worksheet.Cells.AutoFitColumns();


            if (!string.IsNullOrEmpty(chartDataTableDto.ChartTitle))
            {
                worksheet.Cells[3, 1].Value = chartDataTableDto.ChartTitle;
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                // The cast needs the injected IReportService to be the concrete ReportService, or
                // it throws InvalidCastException.
                worksheet.Cells[3, 1].Style.Font.Color.SetColor(((ReportService.ReportService)_reportService).DeepBlueColor);
            }


            _reportService.AddDalberexLogo(ref worksheet);
            _reportService.AddAboutDalberexTab(ref excelPackage);


            var excelAsByteArray = excelPackage.GetAsByteArray();
            excelPackage.Dispose();
            return excelAsByteArray;
        }
    }
}
