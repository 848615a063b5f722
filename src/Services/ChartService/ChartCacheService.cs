/*
 * Puts a memory cache in front of IChartService: every data table and chart image is stored under
 * a key made of its kind and its ids, and stays as long as it is read at least once every 20
 * minutes. The image getters fetch their data table through this class's own cached getter, so one
 * table loaded from the database serves every chart built on it, and both the cap-rate and
 * sales-transaction charts draw on the cap-rate table of their metro. Tables and images expire
 * independently, and a cached DataTable is the same object handed to every caller.
 */
using System;
using System.Data;
using Microsoft.Extensions.Caching.Memory;

namespace WeldeVik.Services.ChartService
{
    /// <summary>
    /// Keeps ChartService's data tables and chart images in the memory cache. Each image is built from its data
    /// table the way PlaceService builds the chart data.
    /// </summary>
    public class ChartCacheService : IChartCacheService
    {
        private readonly IMemoryCache _cache;
        private readonly IChartService _chartService;

        public ChartCacheService(IMemoryCache cache, IChartService chartService)
        {
            _cache = cache;
            _chartService = chartService;
        }

        /// <summary>
        /// The factory runs only on a cache miss, and the sliding expiration restarts at each read;
        /// two requests that miss the same key at once may both run the factory, and the entry
        /// stored last is the one that stays.
        /// </summary>
        private T GetOrCreate<T>(string key, Func<T> create)
        {
            return _cache.GetOrCreate(key, entry =>
            {
                entry.SetSlidingExpiration(TimeSpan.FromMinutes(20));
                return create();
            });
        }

        public DataTable GetMetroSubmarketDataTable(string subMarketId)
        {
            return GetOrCreate("MetroSubmarketDataTable:" + subMarketId, () => _chartService.GetMetroSubmarketDataTable(subMarketId));
        }

        public DataTable GetRentAndVacancyDataTable(string rentAndvacancyChartId)
        {
            return GetOrCreate("RentAndVacancyDataTable:" + rentAndvacancyChartId, () => _chartService.GetRentAndVacancyDataTable(rentAndvacancyChartId));
        }

        public DataTable GetSalePriceTrendDataTable(string msaId)
        {
            return GetOrCreate("SalePriceTrendDataTable:" + msaId, () => _chartService.GetSalePriceTrendDataTable(msaId));
        }

        public DataTable GetCapRateTrendDataTable(string msaId)
        {
            return GetOrCreate("CapRateTrendDataTable:" + msaId, () => _chartService.GetCapRateTrendDataTable(msaId));
        }

        public DataTable GetTaxHistoryDataTable(string id)
        {
            return GetOrCreate("TaxHistoryDataTable:" + id, () => _chartService.GetTaxHistoryDataTable(id));
        }

        public byte[] GetMetroSubmarketChartImage(string subMarketId, string dataColumn)
        {
            // The data column is part of the key, so each column of a submarket gets its own
            // image: ("12", "vacPercent") is cached as MetroSubmarketChartImage:12:vacPercent and
            // drawn as the vacancy chart, and any other column is drawn as the plain chart.
            return GetOrCreate("MetroSubmarketChartImage:" + subMarketId + ":" + dataColumn, () =>
            {
                var series = _chartService.GetMetroSubmarketChartData(GetMetroSubmarketDataTable(subMarketId), dataColumn);
                return dataColumn == "vacPercent"
                    ? _chartService.GetMetroSubmarketVacancyChartImage(series)
                    : _chartService.GetMetroSubmarketChartImage(series);
            });
        }

        public byte[] GetRentAndVacancyChartImage(string id)
        {
            return GetOrCreate("RentAndVacancyChartImage:" + id, () =>
                _chartService.GetRentAndVacancyChartImage(_chartService.GetRentAndVacancyChartData(GetRentAndVacancyDataTable(id))));
        }

        public byte[] GetSalePriceTrendChartImage(string id)
        {
            return GetOrCreate("SalePriceTrendChartImage:" + id, () =>
                _chartService.GetSalePriceTrendChartImage(_chartService.GetSalePriceTrendChartData(GetSalePriceTrendDataTable(id))));
        }

        public byte[] GetCapRateTrendChartImage(string id, string msaId)
        {
            return GetOrCreate("CapRateTrendChartImage:" + id + ":" + msaId, () =>
                _chartService.GetCapRateTrendChartImage(_chartService.GetCapRateTrendChartData(GetCapRateTrendDataTable(msaId), id)));
        }

        public byte[] GetSalesTransactionTrendChartImage(string id, string msaId)
        {
            // This reads the same CapRateTrendDataTable entry as GetCapRateTrendChartImage for
            // this msaId, so whichever of the two charts is drawn first fills the entry for the
            // other.
            return GetOrCreate("SalesTransactionTrendChartImage:" + id + ":" + msaId, () =>
                _chartService.GetSalesTransactionTrendChartImage(_chartService.GetSalesTransactionTrendChartData(GetCapRateTrendDataTable(msaId), id)));
        }
    }
}
