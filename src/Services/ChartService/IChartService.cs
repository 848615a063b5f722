/*
 * Contract for a per-chart-kind chain: a DataTable is fetched by id, then turned into a
 * ChartDataTableDto for tabular display and into a series list, and that series list is rendered
 * to image bytes. Metro submarket, rent and vacancy, sale price, cap rate, sales transaction and
 * tax history each have their own set of steps.
 */
using System.Collections.Generic;
using System.Data;
using WeldeVik.Models.ChartDataTable;

namespace WeldeVik.Services.ChartService
{
    public interface IChartService
    {
        byte[] RenderChart(string options);
        DataTable GetMetroSubmarketDataTable(string subMarketId);
        ChartDataTableDto GetMetroSubmarketChartDataTable(DataTable dataTable, string dataColumn, string chartTitle);
        List<object> GetMetroSubmarketChartData(DataTable dataTable, string dataColumn);
        byte[] GetMetroSubmarketChartImage(List<object> series);
        /// <summary>
        /// Metro submarket has a second image method, for vacancy, that takes the same series type.
        /// </summary>
        byte[] GetMetroSubmarketVacancyChartImage(List<object> series);
        DataTable GetRentAndVacancyDataTable(string rentAndVacancyChartId);
        ChartDataTableDto GetRentAndVacancyChartDataTable(DataTable dataTable);
        List<object> GetRentAndVacancyChartData(DataTable dataTable);
        byte[] GetRentAndVacancyChartImage(List<object> series);
        DataTable GetSalePriceTrendDataTable(string msaId);
        ChartDataTableDto GetSalePriceTrendChartDataTable(DataTable dataTable);
        List<object> GetSalePriceTrendChartData(DataTable dataTable);
        byte[] GetSalePriceTrendChartImage(List<object> series);
        DataTable GetCapRateTrendDataTable(string msaId);
        ChartDataTableDto GetCapRateTrendChartDataTable(DataTable dataTable);
        List<object> GetCapRateTrendChartData(DataTable dataTable, string id);
        byte[] GetCapRateTrendChartImage(List<object> series);
        /// <summary>
        /// Sales transaction trend has no DataTable getter of its own, so its chart methods take a
        /// table obtained elsewhere.
        /// </summary>
        ChartDataTableDto GetSalesTransactionTrendChartDataTable(DataTable dataTable);
        List<object> GetSalesTransactionTrendChartData(DataTable dataTable, string id);
        byte[] GetSalesTransactionTrendChartImage(List<object> series);
        DataTable GetTaxHistoryDataTable(string id);
        ChartDataTableDto GetTaxHistoryChartDataTable(DataTable dataTable);
        List<object> GetTaxHistoryChartData(DataTable dataTable);
        byte[] GetTaxHistoryChartImage(List<object> series);
    }
}
