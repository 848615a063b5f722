using System.Collections.Generic;
using DotLiquid;
using WeldeVik.Services.DatabaseQueryService;

namespace WeldeVik.Services.UsageService
{
    /// <summary>
    /// Records who used which report template for which properties, from which address, in which format, and when.
    /// </summary>
    public class UsageService : IUsageService
    {
        private readonly IDatabaseQueryService _databaseQueryService;

        public UsageService(IDatabaseQueryService databaseQueryService)
        {
            _databaseQueryService = databaseQueryService;
        }

        public void LogUsage(int customerId, string reportTemplateId, string ip, List<string> propertyIDs, string reportFormat)
        {
            _databaseQueryService.ExecuteQuery("./Sql/insertUsage.sql", Hash.FromAnonymousObject(new { customerId, reportTemplateId, ip, propertyIDs, reportFormat }));
        }
    }
}
