/*
 * Saves and reads the term ids a customer shows, through SQL templates run by the query service,
 * where each hash entry is both a template variable and an @-parameter.
 */
using System.Collections.Generic;
using System.Data;
using DotLiquid;
using WeldeVik.Services.DatabaseQueryService;

namespace WeldeVik.Services.CustomerDefaultsService
{
    /// <summary>
    /// A customer's visible data-dictionary term ids; none saved means the dictionary's own defaults.
    /// </summary>
    public class CustomerDefaultsService : ICustomerDefaultsService
    {
        private readonly IDatabaseQueryService _databaseQueryService;

        public CustomerDefaultsService(IDatabaseQueryService databaseQueryService)
        {
            _databaseQueryService = databaseQueryService;
        }

        public void SetCustomerDefaults(int customerId, List<string> visibleIds)
        {
            // The visibleIds list is bound as a text array, with each id as a string.
            _databaseQueryService.ExecuteQuery("./Sql/setCustomerDefaults.sql", Hash.FromAnonymousObject(new { customerId, visibleIds }));
        }

        public List<string> GetCustomerDefaults(int customerId)
        {
            var visibleIds = new List<string>();
            DataTable dataTable = _databaseQueryService.ExecuteQuery("./Sql/getCustomerDefaults.sql", Hash.FromAnonymousObject(new { customerId }));
            // Ids come back as strings in row order; no rows gives an empty list.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                visibleIds.Add(dataRow["termId"].ToString());
            }
            return visibleIds;
        }
    }
}
