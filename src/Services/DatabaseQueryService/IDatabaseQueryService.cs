/*
 * Contract running a DotLiquid-templated query by path, or raw SQL, into a DataTable.
 */
using System.Data;
using DotLiquid;

namespace WeldeVik.Services.DatabaseQueryService
{
    public interface IDatabaseQueryService
    {
        DataTable ExecuteQuery(string queryTemplatePath, Hash parameters);
        DataTable ExecuteQueryString(string sql);
    }
}
