/*
 * Contract turning a chart data table DTO into an Excel file returned as raw bytes.
 */
using WeldeVik.Models.ChartDataTable;

namespace WeldeVik.Services.ChartDataTableExportService
{
    public interface IChartDataTableExportService
    {
        byte[] ChartDataTableToExcel(ChartDataTableDto chartDataTableDto);
    }
}
