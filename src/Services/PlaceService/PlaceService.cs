/*
 * Loads real estate places from SQL templates that are rendered with Liquid, turns the rows into
 * place objects, and then narrows and summarises those places for search screens. GetPlaceList
 * pulls the candidate set using the primary filters. FilterPlaceList then applies the secondary
 * filters in memory, and GetPlacePool reports facet counts and range statistics for the list.
 * GetPlaceDetails fetches each related dataset once for all ids and joins it to each entitled
 * place in memory, along with chart data from the chart cache. Many filters are driven by
 * comma-separated property names in configuration and resolved by reflection, so those names must
 * match properties on the DTOs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DotLiquid;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WeldeVik.Models;
using WeldeVik.Models.ExecutiveBriefing;
using WeldeVik.Services.DatabaseQueryService;
using WeldeVik.Services.LiquidService;
using WeldeVik.Services.ChartService;
using WeldeVik.Services.PlaceService;
using WeldeVik.Models.PlaceSuggestion;
using WeldeVik.Models.UnitMix;
using WeldeVik.Models.GoogleMapImage;
using WeldeVik.Models.PlaceCount;
using WeldeVik.Models.Place;
using WeldeVik.Models.Sale;
using WeldeVik.Services.ShapeService;
using WeldeVik.Models.UserFilters;

namespace WeldeVik.Services.PlaceService
{
    /// <summary>
    /// Stateless apart from its injected services, so one instance can serve many calls; all
    /// per-request data travels in parameters and in the Liquid hashes each method builds.
    /// </summary>
    public class PlaceService : IPlaceService
    {
        /// <summary>
        /// Supplies the report template id, the record cap, the timing threshold and the
        /// comma-separated filter name lists that drive the reflection-based filters.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly IDatabaseQueryService _databaseQueryService;
        private readonly IShapeCacheService _shapeCacheService;
        private readonly IChartCacheService _chartCacheService;
        private readonly IChartService _chartService;
        private readonly ILogger _logger;
        private readonly ILiquidService _liquidService;

        public PlaceService(
            IConfiguration configuration,
            IShapeCacheService shapeCacheService,
            IDatabaseQueryService databaseQueryService,
            IChartCacheService chartCacheService,
            IChartService chartService,
            ILiquidService liquidService,
            ILogger<PlaceService> logger
        )
        {
            _configuration = configuration;
            _shapeCacheService = shapeCacheService;
            _databaseQueryService = databaseQueryService;
            _chartCacheService = chartCacheService;
            _chartService = chartService;
            _liquidService = liquidService;
            _logger = logger;
        }

        /// <summary>
        /// Runs the primary search in SQL and returns one PlaceDto per row. Secondary filtering is
        /// left to FilterPlaceList, which works on this list in memory.
        /// </summary>
        public List<PlaceDto> GetPlaceList(PrimaryUserFiltersDto primaryUserFiltersDto, int companyId)
        {
            _logger.LogTrace("Entering: {@CurrentMethod}", this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name);
            
            List<PlaceDto> allPlaceDtoList = new List<PlaceDto>();

            Hash liquidHashForPrimaryUserFiltersDto = GetLiquidHashForPrimaryUserFiltersDto(primaryUserFiltersDto);
            // reportTemplateId and companyId must be in the hash before the entitlements template
            // is rendered on the next lines, because that render reads them from this same hash.
            liquidHashForPrimaryUserFiltersDto["reportTemplateId"] = _configuration["placeSearchDetailsReportTemplateId"];
            liquidHashForPrimaryUserFiltersDto["companyId"] = companyId;
            // Hash.Add is used for these keys because none of them is set earlier; the indexer is
            // used just above, where a value is written whatever is already there.
            liquidHashForPrimaryUserFiltersDto.Add("entitlementsSql", _liquidService.ReadParseRenderTemplate("./Sql/entitlements.sql", liquidHashForPrimaryUserFiltersDto));
            // The column and table fragments take no variables. They are rendered on their own so
            // the same fragments can be shared with GetPlaceDetails.
            liquidHashForPrimaryUserFiltersDto.Add("placeSelectColumnsSql", _liquidService.ReadParseRenderTemplate("./Sql/placeSelectColumns.sql"));
            liquidHashForPrimaryUserFiltersDto.Add("placeFromTablesSql", _liquidService.ReadParseRenderTemplate("./Sql/placeFromTables.sql"));
            liquidHashForPrimaryUserFiltersDto.Add("maxRecords", _configuration["maxRecords"]);

            DataTable placesDataTable = _databaseQueryService.ExecuteQuery("./Sql/getPlaceList.sql", liquidHashForPrimaryUserFiltersDto);

            // The stopwatch starts after ExecuteQuery returns, so the logged time covers only
            // building the DTOs, including the submarket polygon lookup in GetPlaceDto, and not
            // the database query.
            Stopwatch stopwatch = Stopwatch.StartNew();
            foreach (DataRow dataRow in placesDataTable.Rows) {
                allPlaceDtoList.Add(GetPlaceDto(dataRow));
            }
            stopwatch.Stop();
            long elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
            // A warning is logged only when database:executionTimeWarning is configured and the
            // elapsed time is strictly above it. For example, with a threshold of 500, a run of
            // 500ms logs at debug level and a run of 501ms logs a warning.
            if (_configuration["database:executionTimeWarning"] != null && elapsedMilliseconds > Convert.ToInt64(_configuration["database:executionTimeWarning"])) {
                _logger.LogWarning("Creating placeDtoList: {@ElapsedMilliseconds}ms", elapsedMilliseconds);
            } else {
                _logger.LogDebug("Creating placeDtoList: {@ElapsedMilliseconds}ms", elapsedMilliseconds);
            }

            _logger.LogTrace("Exiting: {@CurrentMethod}", this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name);
            
            return allPlaceDtoList;
        }

        /// <summary>
        /// Applies the secondary filters in a fixed sequence: checkbox, range, suppress-blank,
        /// text, entitlement. Each stage returns a new list, so the caller's list is never
        /// modified. filterToIgnore only affects the checkbox stage; GetPlacePool uses it to count
        /// one facet while the others stay applied.
        /// </summary>
        public List<PlaceDto> FilterPlaceList(SecondaryUserFiltersDto secondaryUserFiltersDto, List<PlaceDto> placeDtoList, string filterToIgnore = "")
        {
            placeDtoList = GetCheckBoxFilteredPlaces(secondaryUserFiltersDto, placeDtoList, filterToIgnore);
            placeDtoList = GetRangeFilteredPlaces(secondaryUserFiltersDto, placeDtoList);
            placeDtoList = GetSuppressBlankFilteredPlaces(secondaryUserFiltersDto, placeDtoList);
            placeDtoList = GetTextFilteredPlaces(secondaryUserFiltersDto, placeDtoList);
            placeDtoList = GetEntitlementFilteredPlaces(secondaryUserFiltersDto, placeDtoList);
            return placeDtoList;
        }

        /// <summary>
        /// Makes one query for all ids. GetPlaceDetails then matches each returned story to a place
        /// by Id.
        /// </summary>
        public List<MarketContextDto> GetMarketContexDtoList(List<string> ids)
        {
            var liquidHashForMarketContext = new Hash {
                { "Ids", ids }
            };

            // The Ids list goes into the template hash as a whole list, so the SQL template
            // decides how it is expanded into the query.
            DataTable marketContextDataTable = _databaseQueryService.ExecuteQuery("./Sql/getMarketContextByIDList.sql", liquidHashForMarketContext);
            List<MarketContextDto> marketContextDtoList = new List<MarketContextDto>();
            foreach (DataRow dataRow in marketContextDataTable.Rows) {
                marketContextDtoList.Add(new MarketContextDto {
                    Id = dataRow["Id"].ToString(), 
                    Story = dataRow["story"].ToString()
                });
            }

            return marketContextDtoList;
        }

        /// <summary>
        /// Returns unit mix rows for every id in a single query. Ordering by Sorder happens later,
        /// per place, in GetPlaceDetails.
        /// </summary>
        public List<UnitMixDto> GetUnitMixDtoList(List<string> ids)
        {
            var liquidHashForUnitMix = new Hash {
                { "Ids", ids }
            };

            DataTable unitMixDataTable = _databaseQueryService.ExecuteQuery("./Sql/getUnitMixByIDList.sql", liquidHashForUnitMix);
            List<UnitMixDto> unitMixDtoList = new List<UnitMixDto>();
            foreach (DataRow dataRow in unitMixDataTable.Rows) {
                unitMixDtoList.Add(new UnitMixDto(dataRow));
            }

            return unitMixDtoList;
        }

        /// <summary>
        /// Returns amenity rows for all ids in a single query. GetPlaceDetails groups them per
        /// place and sorts them by description.
        /// </summary>
        public List<AmenityDto> GetAmenityDtoList(List<string> ids)
        {
            var liquidHashForAmmenities = new Hash {
                { "Ids", ids }
            };

            DataTable amenitiesDataTable = _databaseQueryService.ExecuteQuery("./Sql/getAmenitiesByIDList.sql", liquidHashForAmmenities);
            List<AmenityDto> amenityDtoList = new List<AmenityDto>();
            foreach (DataRow dataRow in amenitiesDataTable.Rows) {
                amenityDtoList.Add(new AmenityDto(dataRow));
            }

            return amenityDtoList;
        }

        /// <summary>
        /// Only called from GetPlaceDetails when hasPreflightDashboard is true. The rows are
        /// matched to places by SubmarketId rather than by place Id.
        /// </summary>
        public List<PreflightMarketMonitorDto> GetPreflightMarketMonitorDtoList(List<string> ids)
        {
            var liquidHashForPremarket = new Hash {
                { "Ids", ids }
            };
            
            DataTable preflightDashboardDataTable = _databaseQueryService
                .ExecuteQuery("./Sql/getPreflightMarketMonitorById.sql", liquidHashForPremarket);
            List<PreflightMarketMonitorDto> preflightMarketMonitorDtoList = new List<PreflightMarketMonitorDto>();
            foreach (DataRow dataRow in preflightDashboardDataTable.Rows)
            {
                preflightMarketMonitorDtoList.Add(new PreflightMarketMonitorDto(dataRow));
            }

            return(preflightMarketMonitorDtoList);
        }

        /// <summary>
        /// Returns sector id and description pairs in query order. GetDefaultPrimaryUserFiltersDto
        /// uses the keys to tick every sector.
        /// </summary>
        public List<KeyValuePair<string,string>> GetSectorList()
        {
            DataTable dataTable = _databaseQueryService.ExecuteQuery("./Sql/getSectors.sql", new Hash());
            List<KeyValuePair<string,string>> sectorList = new List<KeyValuePair<string, string>>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                sectorList.Add(new KeyValuePair<string, string>(dataRow["id"].ToString(), dataRow["SECTORDESC"].ToString()));
            }
            return sectorList;
        }

        /// <summary>
        /// Loads the sales for the given place ids and attaches to each sale its contacts and
        /// tenants. The related rows are fetched in two extra queries and matched in memory.
        /// </summary>
        public List<SaleDto> GetSaleDtoList(List<string> ids, int companyId)
        {
            _logger.LogTrace("Entering: {@CurrentMethod}", this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name);

            List<SaleDto> returnSaleDtoList = new List<SaleDto>();

            string reportTemplateId = _configuration["placeSearchDetailsReportTemplateId"];
            // This one hash feeds the sales, contacts and tenants queries, so all three see the
            // same ids, company and rendered entitlements fragment.
            var liquidHashForSales = new Hash{ 
                { "Ids", ids }, 
                { "companyId", companyId},
                { "reportTemplateId", reportTemplateId},
            };

            // Rendered from the hash as it stands at this point, so Ids, companyId and
            // reportTemplateId are available to the entitlements template.
            liquidHashForSales.Add("entitlementsSql", _liquidService.ReadParseRenderTemplate("./Sql/entitlements.sql", liquidHashForSales));

            DataTable salesDataTable = _databaseQueryService.ExecuteQuery("./Sql/getSalesByIDList.sql", liquidHashForSales);
            DataTable contactsDataTable = _databaseQueryService.ExecuteQuery("./Sql/getContactsByIDList.sql", liquidHashForSales);
            
            List<ContactDto> contactDtoList = new List<ContactDto>();
            foreach (DataRow dataRow in contactsDataTable.Rows)
            {
                contactDtoList.Add(new ContactDto((dataRow)));
            }

            DataTable dataTableTenant = _databaseQueryService.ExecuteQuery("./Sql/getTenantsByIDList.sql", liquidHashForSales);
            List<TenantDto> tenantDtoList = new List<TenantDto>();
            foreach (DataRow dataRow in dataTableTenant.Rows)
            {
                tenantDtoList.Add(new TenantDto((dataRow)));
            }

            // Matching uses FindAll on each sale, so the cost grows with sales times contacts plus
            // sales times tenants. A sale with no related rows gets empty lists, not null.
            foreach (DataRow dataRow in salesDataTable.Rows)
            {
                SaleDto saleDto = new SaleDto(dataRow);

                // Contacts are joined on ScId, the sale-level key, so a contact attaches only to
                // its own sale and not to every sale of the place.
                saleDto.Contacts = contactDtoList.FindAll(c => c.ScId == saleDto.ScId);

                // Tenants are joined where the tenant's Id equals the sale's ScId, and are listed
                // largest Size first. For example, tenants with sizes 5000, 12000 and 800 come out
                // as 12000, 5000, 800.
                saleDto.Tenants = tenantDtoList.FindAll(t => t.Id == saleDto.ScId).OrderByDescending(t => t.Size).ToList();

                returnSaleDtoList.Add(saleDto);
            }

            _logger.LogTrace("Exiting: {@CurrentMethod}", this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name);
            return returnSaleDtoList;
        }

        /// <summary>
        /// Builds a full detail record for each place id. The related datasets are queried once up
        /// front for the whole id list and then joined per place. Places that are not entitled keep
        /// only their basic Place data and default values for everything else.
        /// </summary>
        public List<PlaceDetailDto> GetPlaceDetails(List<string> ids, int companyId, bool hasPreflightDashboard)
        {
            _logger.LogTrace("Entering: {@CurrentMethod}", this.GetType().Name+"."+ MethodBase.GetCurrentMethod().Name);

            List<PlaceDetailDto> placeDetailDtoList = new List<PlaceDetailDto>();

            List<MarketContextDto> marketContextDtoList = GetMarketContexDtoList(ids);

            List<SaleDto> saleDtoList = GetSaleDtoList(ids, companyId);

            List<UnitMixDto> unitMixDtoList = GetUnitMixDtoList(ids);

            List<AmenityDto> amenitiesDtoList = GetAmenityDtoList(ids);

            // Starts as an empty list so that the Any check later works without a query when the
            // dashboard flag is off.
            List<PreflightMarketMonitorDto> preflightMarketMonitorDtoList = new List<PreflightMarketMonitorDto>();
            if (hasPreflightDashboard)
            {
                preflightMarketMonitorDtoList = GetPreflightMarketMonitorDtoList(ids);
            }

            Hash liquidHashForPlace = new Hash {
                { "Ids", ids }, 
                { "reportTemplateId", _configuration["placeSearchDetailsReportTemplateId"]}, 
                { "companyId", companyId}
            };
            // The indexer is used here, but the order still matters: Ids, reportTemplateId and
            // companyId are already in the hash when the entitlements template is rendered.
            liquidHashForPlace["entitlementsSql"] = _liquidService.ReadParseRenderTemplate("./Sql/entitlements.sql", liquidHashForPlace);
            liquidHashForPlace["placeSelectColumnsSql"] = _liquidService.ReadParseRenderTemplate("./Sql/placeSelectColumns.sql");
            liquidHashForPlace["placeFromTablesSql"] = _liquidService.ReadParseRenderTemplate("./Sql/placeFromTables.sql");
            DataTable placeDataTable = _databaseQueryService.ExecuteQuery("./Sql/getPlaceByIDList.sql", liquidHashForPlace);

            foreach (DataRow dataRow in placeDataTable.Rows)
            {
                PlaceDetailDto placeDetailDto = new PlaceDetailDto {
                    Place = GetPlaceDto(dataRow),
                    HasPreflightDashboard = hasPreflightDashboard
                };

                // Everything below is filled in only for entitled places. Unentitled places are
                // still added to the result, but only with Place and HasPreflightDashboard set.
                if (placeDetailDto.Place.IsEntitled) {

                    // AffPlaceDto is built from the same place row only when the sector id is
                    // exactly "Aff"; the comparison is case-sensitive.
                    if(placeDetailDto.Place.SectorId == "Aff") 
                    {
                        placeDetailDto.AffPlace = new AffPlaceDto(dataRow);
                    }

                    // Uses the first story whose Id matches. When none matches, the result is an
                    // empty string rather than null.
                    placeDetailDto.MarketContext = marketContextDtoList.FirstOrDefault(mc => mc.Id == placeDetailDto.Place.Id)?.Story ?? "";
                    
                    // Sales are matched on the place Id and sorted newest first by SaleDateJulian,
                    // so PreviousSales[0] is the latest sale when there is one.
                    placeDetailDto.PreviousSales = saleDtoList.Where(s => s.Id == placeDetailDto.Place.Id).OrderByDescending(s => s.SaleDateJulian).ToList();
                    
                    placeDetailDto.UnitMix = unitMixDtoList.Where(um => um.Id == placeDetailDto.Place.Id).OrderBy(um => um.Sorder).ToList();
                    // Built from the whole placeDetailDto, so it has to come after UnitMix is
                    // assigned on the line above.
                    placeDetailDto.UnitMixMetaData = new UnitMixMetaDataDto(placeDetailDto);

                    placeDetailDto.Amenities = amenitiesDtoList.Where(a => a.Id == placeDetailDto.Place.Id).OrderBy(a => a.AmenitiesDescription).ToList();

                    // The dashboard is shown for a place only if the caller asked for it and a
                    // monitor row exists for that place's submarket. Otherwise the flag is turned
                    // off for this place alone, even though the caller passed true.
                    if (hasPreflightDashboard && preflightMarketMonitorDtoList.Any(p => p.SubmarketId == placeDetailDto.Place.SubmarketId))
                    {
                        placeDetailDto.PreflightMarketMonitor = preflightMarketMonitorDtoList.FirstOrDefault(p => p.SubmarketId == placeDetailDto.Place.SubmarketId);
                    } else {
                        placeDetailDto.HasPreflightDashboard = false;
                    }

                    // Falls back to the MSA id when the place has no submarket id, either null or
                    // empty, so the metro chart data is keyed by the narrowest area available.
                    string submarketOrMsaId = placeDetailDto.Place.SubmarketId;
                    if (string.IsNullOrEmpty(submarketOrMsaId)) {
                        submarketOrMsaId = placeDetailDto.Place.MsaId;
                    }

                    // This one cached table feeds three charts: asking rent, vacancy and
                    // inventory. Each chart reads a different column name from it.
                    DataTable asDataTable = _chartCacheService.GetMetroSubmarketDataTable(submarketOrMsaId);
                
                    placeDetailDto.AskingRentChartTitle = placeDetailDto.Place.Sector + " Asking Rent Growth Trend and Forecast";
                    placeDetailDto.AskingRentChartDataTable = _chartService.GetMetroSubmarketChartDataTable(asDataTable, "marketRentPctChange", placeDetailDto.AskingRentChartTitle);
                    placeDetailDto.AskingRentChartData = _chartService.GetMetroSubmarketChartData(asDataTable, "marketRentPctChange");

                    placeDetailDto.VacancyRateChartTitle = placeDetailDto.Place.Sector + " Vacancy Rate Growth Trend and Forecast";
                    placeDetailDto.VacancyRateChartDataTable = _chartService.GetMetroSubmarketChartDataTable(asDataTable, "vacPercent", placeDetailDto.VacancyRateChartTitle);
                    placeDetailDto.VacancyRateChartData = _chartService.GetMetroSubmarketChartData(asDataTable, "vacPercent");

                    placeDetailDto.InventoryChartTitle = placeDetailDto.Place.Sector + " Inventory Trend and Forecast";
                    placeDetailDto.InventoryChartDataTable = _chartService.GetMetroSubmarketChartDataTable(asDataTable, "inventoryPctChange", placeDetailDto.InventoryChartTitle);
                    placeDetailDto.InventoryChartData = _chartService.GetMetroSubmarketChartData(asDataTable, "inventoryPctChange");

                    DataTable rentAndVacancyDataTable = _chartCacheService.GetRentAndVacancyDataTable(placeDetailDto.Place.RentAndVacancyChartId);
                    
                    placeDetailDto.RentAndVacancyTrendChartTitle = "Asking Rent and Vacancy Trends";
                    placeDetailDto.RentAndVacancyTrendChartDataTable = _chartService.GetRentAndVacancyChartDataTable(rentAndVacancyDataTable);
                    placeDetailDto.RentAndVacancyTrendChartData = _chartService.GetRentAndVacancyChartData(rentAndVacancyDataTable);

                    // Sale price trends come from the MSA id, even when a submarket id exists.
                    DataTable salePriceTrendDataTable = _chartCacheService.GetSalePriceTrendDataTable(placeDetailDto.Place.MsaId);

                    placeDetailDto.SalePriceTrendChartTitle = "Sale Price Trend";
                    placeDetailDto.SalePriceTrendChartDataTable = _chartService.GetSalePriceTrendChartDataTable(salePriceTrendDataTable);
                    placeDetailDto.SalePriceTrendChartData = _chartService.GetSalePriceTrendChartData(salePriceTrendDataTable);
                
                    // The cap rate table also drives the sales transaction trend charts below, so
                    // both pairs of charts share one cache lookup.
                    DataTable capRateDataTable = _chartCacheService.GetCapRateTrendDataTable(placeDetailDto.Place.MsaId);
                
                    placeDetailDto.CapRateTrendChartTitle = "Cap Rate Trend";
                    placeDetailDto.CapRateTrendChartDataTable = _chartService.GetCapRateTrendChartDataTable(capRateDataTable);
                    placeDetailDto.CapRateTrendChartData = _chartService.GetCapRateTrendChartData(capRateDataTable, placeDetailDto.Place.Id);

                    placeDetailDto.SalesTransactionTrendChartTitle = "Sales Transaction Trend";
                    placeDetailDto.SalesTransactionTrendChartDataTable = _chartService.GetSalesTransactionTrendChartDataTable(capRateDataTable);
                    placeDetailDto.SalesTransactionTrendChartData = _chartService.GetSalesTransactionTrendChartData(capRateDataTable, placeDetailDto.Place.Id);
                
                    DataTable taxHistoryDataTable = _chartCacheService.GetTaxHistoryDataTable(placeDetailDto.Place.Id);
                
                    placeDetailDto.TaxHistoryChartTitle = "Taxes, Assessments, and Appraisals";
                    placeDetailDto.TaxHistoryChartDataTable = _chartService.GetTaxHistoryChartDataTable(taxHistoryDataTable);
                    placeDetailDto.TaxHistoryChartData = _chartService.GetTaxHistoryChartData(taxHistoryDataTable);

                    // The target type is taken from the current value of ExecutiveBriefing, so
                    // that property must already hold an instance before this line runs. The JSON
                    // comes from the story column of the place row, not from the market context
                    // query.
                    placeDetailDto.ExecutiveBriefing = (ExecutiveBriefingDto) JsonConvert.DeserializeObject(dataRow["story"].ToString(), placeDetailDto.ExecutiveBriefing.GetType());
                }

                placeDetailDtoList.Add(placeDetailDto);
            }
            _logger.LogTrace("Exiting: {@CurrentMethod}", this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name);
            return placeDetailDtoList;
        }

        /// <summary>
        /// Summarises a place list for the filter panel. For each checkbox facet it gives display
        /// items and per-id counts, for each range field it gives low, mean, median and high, and
        /// it sets an overall entitlement flag. The PlacePoolDto fields are set by reflection,
        /// using names from configuration.
        /// </summary>
        public PlacePoolDto GetPlacePool(UserFiltersDto userFiltersDto, List<PlaceDto> placeDtoList)
        {
            PlacePoolDto placePoolDto = new PlacePoolDto();

            // Each configured name X must exist on PlaceDto as X and XId, and on PlacePoolDto as X
            // and XCount. Otherwise GetProperty returns null and the reflection call that follows
            // throws.
            var primaryCheckBoxFilterList = _configuration["primaryCheckBoxFilterList"].Split(",").ToList();
            var secondaryCheckBoxFilterList = _configuration["secondaryCheckBoxFilterList"].Split(",").ToList();
            var checkBoxFilterList = primaryCheckBoxFilterList.Concat(secondaryCheckBoxFilterList);
            foreach (var aCheckBoxFilter in checkBoxFilterList)
            {
                // The list is re-filtered with this facet excluded, so each facet's counts reflect
                // the other facets' selections but not its own. Primary facets are not in the
                // secondary checkbox list, so for them every secondary checkbox filter applies.
                List<PlaceDto> filteredPlaceDtoList = FilterPlaceList(userFiltersDto.SecondaryUserFilters, placeDtoList, aCheckBoxFilter);

                // Places are grouped by the pair of id and display value and sorted by display
                // text. Each group becomes one option with the number of places that share it.
                var results = from p in filteredPlaceDtoList
                                                group p by new  { 
                                                    Id = p.GetType().GetProperty(aCheckBoxFilter+"Id").GetValue(p),
                                                    Disp = p.GetType().GetProperty(aCheckBoxFilter).GetValue(p)
                                                    } into filterGroup
                                                orderby filterGroup.Key.Disp
                                                select new 
                                                {
                                                    filterGroup.Key.Id,
                                                    filterGroup.Key.Disp,
                                                    Count = filterGroup.Count()
                                                };
                List<KeyValuePair<string,string>> filterItemList = new List<KeyValuePair<string,string>>();
                ListDictionary filterItemCounts = new ListDictionary();
                foreach (var result in results)
                {
                    // Id and display value are stored as strings via ToString, so a null property
                    // value on any place would throw here.
                    filterItemList.Add(new KeyValuePair<string, string>(result.Id.ToString(), result.Disp.ToString()));
                    filterItemCounts.Add(result.Id.ToString(), result.Count);
                }
                
                placePoolDto.GetType().GetProperty(aCheckBoxFilter).SetValue(placePoolDto, filterItemList);
                placePoolDto.GetType().GetProperty(aCheckBoxFilter+"Count").SetValue(placePoolDto, filterItemCounts);
            }
            
            // Range statistics are computed over the incoming placeDtoList, not a filtered list,
            // so they describe the whole pool whatever secondary filters are set.
            var primaryRangeFilterList = _configuration["primaryRangeFilterList"].Split(",").ToList();
            var secondaryRangeFilterList = _configuration["secondaryRangeFilterList"].Split(",").ToList();
            var rangeFilterList = primaryRangeFilterList.Concat(secondaryRangeFilterList);
            foreach (var aRange in rangeFilterList)
            {
                // Places whose value prints as an empty string are skipped. Grouping by the
                // constant true then yields one group, or no group when every value is blank, so
                // list holds zero or one item.
                var results = from p in placeDtoList
                                                where p.GetType().GetProperty(aRange).GetValue(p).ToString() != ""
                                                group p by true into r
                                                select new
                                                {
                                                    // Each value is converted with Convert.ToDecimal, so
                                                    // any non-blank value that is not numeric makes the
                                                    // query throw when it is enumerated at
                                                    // results.ToList.
                                                    RangeLow = r.Min(z => Convert.ToDecimal(z.GetType().GetProperty(aRange).GetValue(z))), 
                                                    RangeMean = r.Average(z => Convert.ToDecimal(z.GetType().GetProperty(aRange).GetValue(z))), 
                                                    RangeOrderedList = (from z in (from z in r select Convert.ToDecimal(z.GetType().GetProperty(aRange).GetValue(z))).ToList() orderby z select z).ToList(),
                                                    RangeHigh = r.Max(z => Convert.ToDecimal(z.GetType().GetProperty(aRange).GetValue(z)))
                                                };
                var list = results.ToList();
                // When every place is blank for this field, the Low, Mean, Median and High
                // properties are left untouched at their defaults.
                if(list.Count > 0)
                {
                    var aRangeItem = list[0];
                    placePoolDto.GetType().GetProperty(aRange+"Low").SetValue(placePoolDto, aRangeItem.RangeLow.ToString(CultureInfo.CurrentCulture));
                    placePoolDto.GetType().GetProperty(aRange+"Mean").SetValue(placePoolDto, aRangeItem.RangeMean.ToString(CultureInfo.CurrentCulture));
                    decimal rangeMedian;
                    // The median of an even count is the mean of the two middle values; for an odd
                    // count it is the middle value. For example, sorted [1, 3, 5, 9] gives (3 + 5)
                    // / 2 = 4, and [2, 4, 7] gives 4.
                    if(aRangeItem.RangeOrderedList.Count%2==0)
                    {
                        rangeMedian = (aRangeItem.RangeOrderedList[aRangeItem.RangeOrderedList.Count/2-1] + aRangeItem.RangeOrderedList[aRangeItem.RangeOrderedList.Count/2])/2;
                    } else {
                        rangeMedian = aRangeItem.RangeOrderedList[aRangeItem.RangeOrderedList.Count/2];
                    }
                    placePoolDto.GetType().GetProperty(aRange+"Median").SetValue(placePoolDto, rangeMedian.ToString(CultureInfo.CurrentCulture));
                    placePoolDto.GetType().GetProperty(aRange+"High").SetValue(placePoolDto, aRangeItem.RangeHigh.ToString(CultureInfo.CurrentCulture));
                }
            }

            // True only when no place in the list is unentitled, so an empty list also counts as
            // entitled.
            var unEntitledIds = from p in placeDtoList
                                        where p.IsEntitled == false
                                        select p.Id;

            placePoolDto.IsEntitled = !unEntitledIds.Any();
            return(placePoolDto);
        }

        /// <summary>
        /// Maps a place suggestion to a place id. Only address-like suggestion types with non-zero
        /// coordinates are considered, and the method returns an empty string when nothing matches.
        /// </summary>
        public string GetPropMatch(PlaceSuggestionDetailDto placeSuggestionDetail)
        {
            string placeName = "";
            // Only these four exact PlaceType strings go on to matching; any other type, such as a
            // region, returns an empty string at once.
            if(placeSuggestionDetail.PlaceType == "address" || placeSuggestionDetail.PlaceType == "premise" || placeSuggestionDetail.PlaceType == "point_of_interest" || placeSuggestionDetail.PlaceType == "street_address") {
                // Both latitude and longitude must be non-zero. A point exactly on the equator or
                // on the prime meridian is therefore treated as having no location and returns an
                // empty string.
                if(Math.Abs(placeSuggestionDetail.LocationPoint.Lat) > 0.0 && Math.Abs(placeSuggestionDetail.LocationPoint.Lng) > 0.0) 
                {
                    // For address suggestions from this one source, the suggestion's own Id is
                    // used as the place id after lowercasing, with no database lookup.
                    if(placeSuggestionDetail.Source == PlaceSuggestionDto.Sources.Dalberex.ToString() && placeSuggestionDetail.PlaceType == "address") 
                    {
                        placeName=placeSuggestionDetail.Id.ToLower();
                    } else {
                        var liquidHashForPlaceByPoint = Hash.FromAnonymousObject(new { 
                            lat = placeSuggestionDetail.LocationPoint.Lat, 
                            lng = placeSuggestionDetail.LocationPoint.Lng
                        });
                        DataTable placeDataTable = _databaseQueryService.ExecuteQuery("./Sql/getPlaceByPoint.sql", liquidHashForPlaceByPoint);
                        // The lookup by point can return several rows; only the first row's id is
                        // used.
                        if ( placeDataTable.Rows.Count > 0) {
                            placeName=placeDataTable.Rows[0]["id"].ToString();
                        }
                    }
                }
            }
            
            return placeName;
        }

        /// <summary>
        /// Returns place counts per area for a map. An empty or null state selects the by-state
        /// query; otherwise the by-FIPS query is run with the state passed to it.
        /// </summary>
        public List<PlaceCount> GetCounts(string state, List<string> sectorids)
        {
            List<PlaceCount> placeCount = new List<PlaceCount>();
            var liquidHashForCount = new Hash { 
                { "state", state },
                { "sectorids", sectorids }
            };
            DataTable placeCountDataTable = _databaseQueryService.ExecuteQuery(
                state == null || state == "" ? "./Sql/getPlaceCountByState.sql" : "./Sql/getPlaceCountByFips.sql" ,
                liquidHashForCount
            );
            if (placeCountDataTable.Rows.Count == 0) {
                _logger.LogWarning("GetCounts query returned 0 rows: state={@state} sectorids={@sectorid}", state, sectorids);
            }
            // numplaces is read with int.Parse on its string form, so a null or non-integer value
            // in that column throws instead of being skipped.
            foreach (DataRow dataRow in placeCountDataTable.Rows) {
                PlaceCount aPlaceCount = new PlaceCount();
                aPlaceCount.Value=int.Parse(dataRow["numplaces"].ToString());
                aPlaceCount.Fips=dataRow["fips"].ToString();
                aPlaceCount.FipsLabel=dataRow["fipsLabel"].ToString();
                placeCount.Add(aPlaceCount);
            }
            return placeCount;
        }

        /// <summary>
        /// Builds primary filters with every sector ticked. The sectorIds restriction is then left
        /// out of the search hash, because it is only added when at least one sector is unticked.
        /// </summary>
        public PrimaryUserFiltersDto GetDefaultPrimaryUserFiltersDto()
        {
            var primaryUserFiltersDto = new PrimaryUserFiltersDto();
            foreach (KeyValuePair<string, string> keyValuePair in GetSectorList())
            {
                primaryUserFiltersDto.SectorId.Add(keyValuePair.Key, true);
            }
            return(primaryUserFiltersDto);
        }

        /// <summary>
        /// Copies the primary filter values into a Liquid hash under the names the SQL templates
        /// read. Null range values are passed through unchanged, so the templates decide whether a
        /// bound is applied.
        /// </summary>
        private Hash GetLiquidHashForPrimaryUserFiltersDto(PrimaryUserFiltersDto primaryUserFiltersDto)
        {
            var liquidHashForPrimaryUserFilters = Hash.FromAnonymousObject(new {});
            liquidHashForPrimaryUserFilters.Add("PlaceId", primaryUserFiltersDto.PlaceId);
            liquidHashForPrimaryUserFilters.Add("PreferredSectorId", primaryUserFiltersDto.PreferredSectorId);
            liquidHashForPrimaryUserFilters.Add("mapViewPortPolygonAsString", primaryUserFiltersDto.GetMapViewPortPolygonAsString());
            liquidHashForPrimaryUserFilters.Add("customPolygonAsString", primaryUserFiltersDto.GetCustomPolygonAsString());
            // The sector list is added only when at least one sector is unticked. When all are
            // ticked, or the map is empty, the key is absent from the hash. If some are unticked
            // and none are ticked, an empty list is passed.
            if (primaryUserFiltersDto.SectorId.Any(s => s.Value == false))
            {
                liquidHashForPrimaryUserFilters.Add("sectorIds", primaryUserFiltersDto.SectorId.Where(s => s.Value == true).Select(s => s.Key).ToList());
            }
            // SizeType is passed as its string form so the template can compare it as text.
            liquidHashForPrimaryUserFilters.Add("SizeType", primaryUserFiltersDto.SizeType.ToString());
            liquidHashForPrimaryUserFilters.Add("SizeSqftLow", primaryUserFiltersDto.SizeSqftLow);
            liquidHashForPrimaryUserFilters.Add("SizeSqftHigh", primaryUserFiltersDto.SizeSqftHigh);
            liquidHashForPrimaryUserFilters.Add("SizeUnitLow", primaryUserFiltersDto.SizeUnitLow);
            liquidHashForPrimaryUserFilters.Add("SizeUnitHigh", primaryUserFiltersDto.SizeUnitHigh);
            liquidHashForPrimaryUserFilters.Add("YearBuiltLow", primaryUserFiltersDto.YearBuiltLow);
            liquidHashForPrimaryUserFilters.Add("YearBuiltHigh", primaryUserFiltersDto.YearBuiltHigh);
            liquidHashForPrimaryUserFilters.Add("RentPsfLow", primaryUserFiltersDto.RentPsfLow);
            liquidHashForPrimaryUserFilters.Add("RentPsfHigh", primaryUserFiltersDto.RentPsfHigh);
            liquidHashForPrimaryUserFilters.Add("RentPerUnitLow", primaryUserFiltersDto.RentPerUnitLow);
            liquidHashForPrimaryUserFilters.Add("RentPerUnitHigh", primaryUserFiltersDto.RentPerUnitHigh);
            liquidHashForPrimaryUserFilters.Add("SalePriceLow", primaryUserFiltersDto.SalePriceLow);
            liquidHashForPrimaryUserFilters.Add("SalePriceHigh", primaryUserFiltersDto.SalePriceHigh);
            liquidHashForPrimaryUserFilters.Add("SaleDateJulianLow", primaryUserFiltersDto.SaleDateJulianLow);
            liquidHashForPrimaryUserFilters.Add("SaleDateJulianHigh", primaryUserFiltersDto.SaleDateJulianHigh);
            liquidHashForPrimaryUserFilters.Add("Contacts", primaryUserFiltersDto.Contacts);
            return(liquidHashForPrimaryUserFilters);
        }

        /// <summary>
        /// Keeps places whose facet id is among the ticked ids, for every configured secondary
        /// facet except filterToIgnore. A facet whose dictionary is empty applies no restriction. A
        /// facet that has entries but none ticked removes every place.
        /// </summary>
        private List<PlaceDto> GetCheckBoxFilteredPlaces(SecondaryUserFiltersDto secondaryUserFiltersDto, List<PlaceDto> placeDtoList, string filterToIgnore = "")
        {
            var checkBoxFilterList = _configuration["secondaryCheckBoxFilterList"].Split(",");
            // Starts a deferred query. Each Where below is chained onto it and only runs at
            // ToList, and each lambda captures its own foreach variable, so every facet filters on
            // its own property.
            var results = from p in placeDtoList select p;
            foreach (var checkBoxFilter in checkBoxFilterList) 
            {
                if(filterToIgnore != checkBoxFilter) 
                {
                    var checkBoxFilters = (Dictionary<string, bool>)secondaryUserFiltersDto.GetType()
                                                                                            .GetProperty(checkBoxFilter+"Id")
                                                                                            .GetValue(secondaryUserFiltersDto);
                    if (checkBoxFilters.Count > 0)
                    {
                        // Left as a lazy sequence, so the ticked keys are enumerated again for
                        // each place tested, which reads the dictionary's state at ToList time.
                        var checkedFilterList = checkBoxFilters.Where(fl => fl.Value == true)
                                                                .Select(fl => fl.Key);
                        results = results.Where(p => checkedFilterList.Contains(p.GetType()
                                                                                    .GetProperty(checkBoxFilter+"Id")
                                                                                    .GetValue(p)));
                    }
                }
            }
            return results.ToList();
        }

        /// <summary>
        /// For each configured range field, keeps places whose value lies within the user's low and
        /// high bounds, inclusive. A bound that is null is not applied.
        /// </summary>
        private List<PlaceDto> GetRangeFilteredPlaces(SecondaryUserFiltersDto userFiltersDto, List<PlaceDto> placeDtoList)
        {
            var secondaryRangeFilterList = _configuration["secondaryRangeFilterList"].Split(",");
            var results = from p in placeDtoList select p;
            foreach (var aRange in secondaryRangeFilterList)
            {
                var aLow = userFiltersDto.GetType().GetProperty(aRange+"Low").GetValue(userFiltersDto);
                var aHigh = userFiltersDto.GetType().GetProperty(aRange+"High").GetValue(userFiltersDto);
                // Once either bound is set, places with a blank value are dropped before parsing,
                // so they are excluded rather than treated as zero.
                if(aLow != null || aHigh != null)
                {
                    results = results.Where(p => p.GetType().GetProperty(aRange).GetValue(p).ToString() != "");
                }
                if(aLow != null)
                {
                    // Both sides are parsed with decimal.Parse using the current culture. For
                    // example, with Low 10 and High 20, values 10, 15 and 20 are kept and 25 is
                    // removed.
                    results = results.Where(p => decimal.Parse(p.GetType().GetProperty(aRange).GetValue(p).ToString()) >= decimal.Parse(aLow.ToString()));
                }
                if(aHigh != null)
                {
                    results = results.Where(p => decimal.Parse(p.GetType().GetProperty(aRange).GetValue(p).ToString()) <= decimal.Parse(aHigh.ToString()));
                }
            }
            return results.ToList();
        }

        /// <summary>
        /// For each configured flag name that is true on the filters, removes places whose matching
        /// property is blank. The property name is the flag name with "SuppressBlank" removed.
        /// </summary>
        private List<PlaceDto> GetSuppressBlankFilteredPlaces(SecondaryUserFiltersDto userFiltersDto, List<PlaceDto> placeDtoList)
        {
            var suppressBlankList = _configuration["suppressBlankList"].Split(",");
            var results = from p in placeDtoList select p;
            foreach (var aSuppressBlank in suppressBlankList)
            {
                // Convert.ToBoolean turns a null flag into false, so a flag that is not set leaves
                // the list unchanged.
                if (Convert.ToBoolean(userFiltersDto.GetType().GetProperty(aSuppressBlank).GetValue(userFiltersDto))) {
                    results = results.Where(p => p.GetType().GetProperty(aSuppressBlank.Replace("SuppressBlank","")).GetValue(p).ToString() != "");
                }
            }
            return results.ToList();
        }

        /// <summary>
        /// Keeps places whose configured text property contains the filter string, ignoring case
        /// through ToLower on both sides. An empty filter string matches every place, and a null
        /// filter is skipped.
        /// </summary>
        private List<PlaceDto> GetTextFilteredPlaces(SecondaryUserFiltersDto userFiltersDto, List<PlaceDto> placeDtoList)
        {
            var textFilterList = _configuration["textFilterList"].Split(",");
            var results = from p in placeDtoList select p;
            foreach (var aTextFilter in textFilterList)
            {
                var aContactString = userFiltersDto.GetType().GetProperty(aTextFilter).GetValue(userFiltersDto);
                if(aContactString != null)
                {
                    // The place property value is stringified before matching, so a null property
                    // value on a place throws here.
                    results = results.Where(p => p.GetType().GetProperty(aTextFilter).GetValue(p).ToString().ToLower().Contains( aContactString.ToString().ToLower() ));
                }
            }
            return results.ToList();
        }

        /// <summary>
        /// Removes unentitled places only when SuppressNonEntitled is set; otherwise the list is
        /// returned as a copy.
        /// </summary>
        private List<PlaceDto> GetEntitlementFilteredPlaces(SecondaryUserFiltersDto userFiltersDto, List<PlaceDto> placeDtoList)
        {
            var results = from p in placeDtoList select p;
            if(userFiltersDto.SuppressNonEntitled) 
            {
                results = results.Where(p => p.IsEntitled == true);
            }
            return results.ToList();
        }

        /// <summary>
        /// Finds the place at or nearest to a point and returns its full detail. MatchType records
        /// whether the point fell inside the parcel or only matched by nearest neighbour.
        /// </summary>
        public PlaceDetailByPointDto GetPlaceDetailByPoint(PointDto pointDto)
        {
            PlaceDetailByPointDto placeDetailByPointDto = new PlaceDetailByPointDto();
            var liquidHashForPlaceByPoint = Hash.FromAnonymousObject(new { lat = pointDto.Lat, lng = pointDto.Lng });
            DataTable placeDataTableByPoint = _databaseQueryService.ExecuteQuery("./Sql/getPlaceByPoint.sql", liquidHashForPlaceByPoint);
            // With no matching row, the returned DTO keeps default values, and PlaceDetail, Point
            // and MatchType are not set.
            if (placeDataTableByPoint.Rows.Count > 0)
            {
                // Details are built with company 0 and no preflight dashboard, using only the
                // first row's id. The single returned detail is taken at index 0.
                placeDetailByPointDto.PlaceDetail = GetPlaceDetails(new List<string> {placeDataTableByPoint.Rows[0]["id"].ToString()}, 0, false)[0];
                placeDetailByPointDto.Point = pointDto;
                // The flag is compared as the string "1", so any other value, including null or
                // "true", yields nearestNeighbor.
                if(placeDataTableByPoint.Rows[0]["isParcelIntersect"].ToString() == "1") {
                    placeDetailByPointDto.MatchType = "parcelIntersect";
                } else {
                    placeDetailByPointDto.MatchType = "nearestNeighbor";
                }
            }
            return placeDetailByPointDto;    
        }

        /// <summary>
        /// Shared by the list and detail paths to turn one place row into a PlaceDto. It adds the
        /// cached submarket polygon for the row's submarketId.
        /// </summary>
        public PlaceDto GetPlaceDto(DataRow dataRow)
        {
            PlaceDto placeDto = new PlaceDto(dataRow) {
                SubmarketPolygon = _shapeCacheService.GetSubmarketPolygon(dataRow["submarketId"].ToString())
            };
            // Has to run after the initializer has set SubmarketPolygon, because the static map is
            // built from that polygon.
            placeDto.SubmarketStaticMap = new StaticMapDto(placeDto, placeDto.SubmarketPolygon);
            return placeDto;
        }

        }
}
