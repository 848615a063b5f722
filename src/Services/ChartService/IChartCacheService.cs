/*
 * Contract returning chart source tables and rendered chart images. It mirrors IChartService, but
 * its image getters take ids instead of prebuilt series lists.
 */
using System.Data;

namespace WeldeVik.Services.ChartService
{
    public interface IChartCacheService
    {
        DataTable GetMetroSubmarketDataTable(string subMarketId);

        DataTable GetRentAndVacancyDataTable(string rentAndvacancyChartId);

        DataTable GetSalePriceTrendDataTable(string msaId);

        DataTable GetCapRateTrendDataTable(string msaId);

        DataTable GetTaxHistoryDataTable(string id);

        byte[] GetMetroSubmarketChartImage(string subMarketId, string dataColumn);

        byte[] GetRentAndVacancyChartImage(string id);

        byte[] GetSalePriceTrendChartImage(string id);

        /// <summary>
        /// Cap rate and sales transaction images take both an id and an msaId, as their chart-data
        /// methods in IChartService take an id alongside the table.
        /// </summary>
        byte[] GetCapRateTrendChartImage(string id, string msaId);

        byte[] GetSalesTransactionTrendChartImage(string id, string msaId);
    }
}
