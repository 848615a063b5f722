/*
 * Turns a DotLiquid SQL template and a hash into a parameterized PostgreSQL query: the hash first
 * renders the template, then each @name left in the rendered text is bound to the hash value of
 * that name. Execute opens a fresh connection per call and copies the whole result into a
 * DataTable whose columns take the reader's names and field types. ExecuteQueryString skips both
 * the template and the binding and runs the text as given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using DotLiquid;
using Microsoft.Extensions.Configuration;
using Npgsql;
using NpgsqlTypes;
using WeldeVik.Services.LiquidService;

namespace WeldeVik.Services.DatabaseQueryService
{
    /// <summary>
    /// Runs queries on PostgreSQL. The connection is built at each call from the database settings, so a
    /// rewritten appsettings file takes effect on the next query. The template gives the query its structure;
    /// every @name in the rendered SQL is bound to the hash value of that name as a parameter.
    /// </summary>
    public class DatabaseQueryService : IDatabaseQueryService
    {
        private static readonly Regex ParameterName = new Regex(@"(?<![@\w])@(\w+)");
        private readonly IConfiguration _configuration;
        private readonly ILiquidService _liquidService;

        public DatabaseQueryService(IConfiguration configuration, ILiquidService liquidService)
        {
            _configuration = configuration;
            _liquidService = liquidService;
        }

        public DataTable ExecuteQuery(string queryTemplatePath, Hash parameters)
        {
            string sql = _liquidService.ReadParseRenderTemplate(queryTemplatePath, parameters);
            // Names match without regard to case: ReportService.GetXls hands the ids on as "ids", the others as "Ids".
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // A later key that differs from an earlier one only in case overwrites it.
            foreach (var parameter in parameters)
            {
                values[parameter.Key] = parameter.Value;
            }

            using (var command = new NpgsqlCommand(sql))
            {
                // Distinct compares with case, so @ids and @Ids in one query become two parameters
                // carrying the same value; names with no hash entry are left unbound.
                foreach (string name in ParameterName.Matches(sql).Select(m => m.Groups[1].Value).Distinct())
                {
                    if (values.TryGetValue(name, out object value))
                    {
                        command.Parameters.Add(ToParameter(name, value));
                    }
                }
                return Execute(command);
            }
        }

        public DataTable ExecuteQueryString(string sql)
        {
            using (var command = new NpgsqlCommand(sql))
            {
                return Execute(command);
            }
        }

        /// <summary>
        /// string is tested before IEnumerable because a string is itself enumerable and would
        /// otherwise become an array of one-character strings. Any other sequence becomes text[] of
        /// ToString values, so a List&lt;int&gt; {1, 2} is sent as {'1','2'}, and null elements
        /// stay null. Anything else leaves the database type to Npgsql's inference from the CLR
        /// type.
        /// </summary>
        private static NpgsqlParameter ToParameter(string name, object value)
        {
            switch (value)
            {
                case null:
                    return new NpgsqlParameter(name, NpgsqlDbType.Text) { Value = DBNull.Value };
                case string text:
                    return new NpgsqlParameter(name, NpgsqlDbType.Text) { Value = text };
                case IEnumerable list:
                    return new NpgsqlParameter(name, NpgsqlDbType.Array | NpgsqlDbType.Text) { Value = list.Cast<object>().Select(v => v?.ToString()).ToArray() };
                default:
                    return new NpgsqlParameter(name, value);
            }
        }

        private DataTable Execute(NpgsqlCommand command)
        {
            var connectionStringBuilder = new NpgsqlConnectionStringBuilder
            {
                Host = _configuration["database:serverName"],
                Database = _configuration["database:initialCatalog"],
                Username = _configuration["database:userName"],
                Password = _configuration["database:password"]
            };

            var dataTable = new DataTable();
            using (var connection = new NpgsqlConnection(connectionStringBuilder.ConnectionString))
            {
                connection.Open();
                command.Connection = connection;
                using (var reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        dataTable.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                    }
                    var row = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(row);
                        dataTable.Rows.Add(row);
                    }
                }
            }
            return dataTable;
        }
    }
}
