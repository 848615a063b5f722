/*
 * Turns database query results into chart series for a Highcharts export server and into
 * spreadsheet-style tables of the same figures. For each chart, a Get…DataTable method runs a SQL
 * file through the query service and returns a DataTable. The matching Get…ChartData method turns
 * that table into a list of series objects, and Get…ChartImage puts those series into a chart
 * options model and sends it through RenderChart to get PNG bytes. The Get…ChartDataTable methods
 * turn the same DataTable into a ChartDataTableDto with a file name, tab name, labelled columns
 * and rows. Apart from the injected services and one HttpClient, no state is kept between calls.
 * Several builders rely on the row order the query returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using DotLiquid;
using WeldeVik.Models.ChartDataTable;
using WeldeVik.Services.DatabaseQueryService;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WeldeVik.Services.ChartService
{
    /// <summary>
    /// Each public method stands alone; callers choose the order, usually query, then series, then
    /// image or table.
    /// </summary>
    public class ChartService : IChartService
    {
        private readonly IConfiguration _configuration;
		private readonly ILogger _logger;
		private readonly IDatabaseQueryService _databaseQueryService;
        /// <summary>
        /// One client per service instance, reused for every render request this instance makes.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();

        public ChartService(IConfiguration configuration, ILogger<ChartService> logger, IDatabaseQueryService databaseQueryService)
        {            
            _configuration = configuration;
	        _logger = logger;
	        _databaseQueryService = databaseQueryService;
        }

        /// <summary>
        /// Sends a JSON body with an "options" string (the whole chart configuration already
        /// serialized as text) and a "type" of image/png to the URL in the "highChartServer"
        /// configuration key. It returns the response body as raw bytes.
        /// </summary>
        public byte[] RenderChart(string options)
        {
            _logger.LogTrace("Entering: {@CurrentMethod}", GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // The options stay a JSON string inside the outer JSON, so the server receives them
            // escaped rather than as a nested object.
            var values = new Dictionary<string, string>{{"options", options}, {"type", "image/png"}};
            var jSonObject = JsonConvert.SerializeObject(values);
            var postBody = new StringContent(jSonObject, Encoding.UTF8, "application/json");

            // The call blocks on .Result until the server replies, so the calling thread waits for
            // the whole render.
            var response = _httpClient.PostAsync(_configuration["highChartServer"], postBody).Result;
            // A non-success status throws HttpRequestException here, so an error page is never
            // returned as image bytes.
            response.EnsureSuccessStatusCode();
            var returnedImage = response.Content.ReadAsByteArrayAsync().Result;
            _logger.LogDebug("*********************** Chart Rendered From Highcharts Server ***********************");
            _logger.LogTrace("Exiting: {@CurrentMethod}", GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
            return returnedImage;
        }

        public DataTable GetMetroSubmarketDataTable(string subMarketId)
        {
            // The anonymous property name ("subMarketId") becomes the key in the DotLiquid Hash
            // that is passed with the SQL file path. The other query methods below work the same
            // way, each with its own key and file.
            var queryHash = Hash.FromAnonymousObject(new {subMarketId});
            var resultSet = _databaseQueryService.ExecuteQuery("./Sql/getChartDataBySubMarketId.sql", queryHash);
            return resultSet;
        }

        public DataTable GetRentAndVacancyDataTable(string rentAndVacancyChartId)
        {
            var queryHash = Hash.FromAnonymousObject(new { rentAndVacancyChartId });
            var resultSet = _databaseQueryService.ExecuteQuery("./Sql/getRentAndVacancyChartData.sql", queryHash);
            return resultSet;
        }
        
        public DataTable GetSalePriceTrendDataTable(string msaId)
        {
            var queryHash = Hash.FromAnonymousObject(new {msaId});
            var resultSet = _databaseQueryService.ExecuteQuery("./Sql/getSalePriceTrendChartDataByMsaId.sql", queryHash);
            return resultSet;
        }
        
        public DataTable GetCapRateTrendDataTable(string msaId)
        {
            var queryHash = Hash.FromAnonymousObject(new {msaId});
            var resultSet = _databaseQueryService.ExecuteQuery("./Sql/getCapRateTrendChartDataByMsaId.sql", queryHash);
            return resultSet;
        }
        
        public DataTable GetTaxHistoryDataTable(string id)
        {
            var queryHash = Hash.FromAnonymousObject(new {id});
            var resultSet = _databaseQueryService.ExecuteQuery("./Sql/getTaxHistoryByID.sql", queryHash);
            return resultSet;
        }

        /// <summary>
        /// Builds one line series per distinct "displayname" and starts a new series each time that
        /// value changes between consecutive rows. Rows must therefore be grouped by display name,
        /// or one name will show up as several series. Values in dataColumn are multiplied by 100.
        /// For example, rows A/2019/0.05, A/2020/0.06, B/2019/0.04 give series A with
        /// [["2019",5.00],["2020",6.00]] and series B with [["2019",4.00]].
        /// </summary>
        public List<object> GetMetroSubmarketChartData(DataTable dataTable, string dataColumn)
        {
            // Style slots are handed out in order, one per new series. A seventh distinct display
            // name would index past these six entries and throw.
            var colorArray = new List<dynamic>
            {
                new {Color = "#009688", DashStyle = "Solid", Symbol = "diamond"}, 
                new {Color = "#ff5722", DashStyle = "ShortDash", Symbol = "diamond"}, 
                new {Color = "#d32f2f", DashStyle = "LongDash", Symbol = "diamond"}, 
                new {Color = "#0d47a1", DashStyle = "Solid", Symbol = "diamond"}, 
                new {Color = "#81d4fa", DashStyle = "Solid", Symbol = "diamond"},
                new {Color = "#424242", DashStyle = "Dot", Symbol = "diamond"}
            };
			var series = new List<object>();
			var priorDisplayname = "";

			var i = 0;
			dynamic currentSerie = new {};
			foreach (DataRow dr in dataTable.Rows)
			{
				// Compares only with the previous row, not with every name seen so far.
				if (dr["displayname"].ToString() != priorDisplayname)
				{
					priorDisplayname = dr["displayname"].ToString();
                    currentSerie = new {name = priorDisplayname, color = colorArray[i].Color, marker = new {enabled = true, symbol = colorArray[i].Symbol}, dashStyle = colorArray[i].DashStyle, data = new List<List<object>>()};
					series.Add(currentSerie);
					i++;
				}
				decimal? rate = null;
				// An empty or DBNull cell becomes a null point, so the chart shows a gap instead
				// of zero.
				if (dr[dataColumn].ToString().Length > 0)
				{
					rate = Convert.ToDecimal(dr[dataColumn]) * 100;
				}
				
				// Years are kept as strings. Each point is a [year, value] pair, appended to
				// whichever series was started most recently.
				currentSerie.data.Add(new List<object> {dr["year"].ToString(), rate});

			}
            return series;
        }


        /// <summary>
        /// Builds up to three rent column series and up to three vacancy spline series. A measure
        /// is included only if its cell in the first row is non-empty, and candidates are tried in
        /// the order property, submarket, metro, region. With all four present, the region series
        /// is left out because the style lists hold three entries. Rent series come first in the
        /// result, then vacancy series, even though vacancy is built first. An empty table yields
        /// an empty list.
        /// </summary>
        public List<object> GetRentAndVacancyChartData(DataTable dataTable)
        {
            _logger.LogTrace("Entering: {@CurrentMethod}", GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
            var series = new List<object>();
            var rentSeries = new List<object>();
            var vacancySeries = new List<object>();
            // Series names use msaname, subname and regionname from the first row only, so those
            // must be the same in every row.
            if (dataTable.Rows.Count > 0)
            {
                var rentArray = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("proprent", "Property Asking Rent"), 
                    new KeyValuePair<string, string>("subrent", $"{dataTable.Rows[0]["msaname"]}, {dataTable.Rows[0]["subname"]} Asking Rent"), 
                    new KeyValuePair<string, string>("msarent", $"{dataTable.Rows[0]["msaname"]} Asking Rent"), 
                    new KeyValuePair<string, string>("regionrent", $"{dataTable.Rows[0]["regionname"]} Asking Rent")
                };
                var vacancyArray = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("propvac", "Property Vacancy Rate"), 
                    new KeyValuePair<string, string>("subvac", $"{dataTable.Rows[0]["msaname"]}, {dataTable.Rows[0]["subname"]} Vacancy Rate"),
                    new KeyValuePair<string, string>("msavac", $"{dataTable.Rows[0]["msaname"]} Vacancy Rate"), 
                    new KeyValuePair<string, string>("regionvac", $"{dataTable.Rows[0]["regionname"]} Vacancy Rate")
                };
                // YAxis 0 puts rent on the left axis and YAxis 1 below puts vacancy on the right.
                // The prefix and suffix only change the tooltip text.
                var rentColorArray = new List<dynamic>
                {
                    new {Color = "#2f5597", YAxis = 0, Type = "column", ValuePrefix = "$"}, 
                    new {Color = "#8faadc", YAxis = 0, Type = "column", ValuePrefix = "$"}, 
                    new {Color = "#dae3f3", YAxis = 0, Type = "column", ValuePrefix = "$"}, 
                };

                var vacancyColorArray = new List<dynamic>
                {
                    new {Color = "#c00000", DashStyle = "Solid", YAxis = 1, Type = "spline", ValueSuffix = "%"}, 
                    new {Color = "#cb5555", DashStyle = "ShortDash", YAxis = 1, Type = "spline", ValueSuffix = "%"}, 
                    new {Color = "#e5a9a9", DashStyle = "ShortDashDotDot", YAxis = 1, Type = "spline", ValueSuffix = "%"}
                };
                
                foreach (var col in vacancyArray)
                {
                    // The count of series already added serves both as the cap and as the index
                    // into the style list, so the nth accepted measure gets the nth style.
                    if (dataTable.Rows[0][col.Key].ToString() != "" && vacancySeries.Count < vacancyColorArray.Count)
                    {
                        var name = col.Value;
                        var data = new List<List<object>>();
                        dynamic currentSerie = new { name, data, color = vacancyColorArray[vacancySeries.Count].Color, yAxis = vacancyColorArray[vacancySeries.Count].YAxis, type = vacancyColorArray[vacancySeries.Count].Type, dashStyle = vacancyColorArray[vacancySeries.Count].DashStyle, marker = new { enabled = false }, tooltip = new { valueSuffix = vacancyColorArray[vacancySeries.Count].ValueSuffix } };
                        foreach (DataRow dr in dataTable.Rows)
                        {
                            decimal? value = null;
                            if (dr[col.Key].ToString().Length > 0)
                            {
                                // This is a direct unboxing cast, so the column must hold decimal
                                // values. Other numeric types would throw here, unlike the Convert
                                // used for rent. For example, 0.083 becomes 8.3.
                                value = ((decimal) dr[col.Key]) * 100 ;
                            }
                            currentSerie.data.Add(new List<object> {dr["year"].ToString(), value});
                        }
                        vacancySeries.Add(currentSerie);
                    }
                }
                
                // Rent values are not scaled. Null or empty cells become null points.
                foreach (var col in rentArray)
                {
                    if (dataTable.Rows[0][col.Key].ToString() != "" && rentSeries.Count < rentColorArray.Count)
                    {
                        var name = col.Value;
                        var data = new List<List<object>>();
                        dynamic currentSerie = new { name, data, color = rentColorArray[rentSeries.Count].Color, yAxis = rentColorArray[rentSeries.Count].YAxis, type = rentColorArray[rentSeries.Count].Type, tooltip = new { valuePrefix = rentColorArray[rentSeries.Count].ValuePrefix } };
                        foreach (DataRow dr in dataTable.Rows)
                        {
                            double? value = null;
                            if (dr[col.Key].ToString().Length > 0)
                            {
                                value = Convert.ToDouble(dr[col.Key]);
                            }
                            currentSerie.data.Add(new List<object> {dr["year"].ToString(), value});
                        }
                        rentSeries.Add(currentSerie);
                    }
                }
                // The order of these two lines sets the series order, which is also the order in
                // the legend.
                series.AddRange(rentSeries);
                series.AddRange(vacancySeries);
            }
            _logger.LogTrace("Exiting: {@CurrentMethod}", GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
            return series;
        }

        /// <summary>
        /// Returns three series: transaction volume columns, a solid cap-rate line for reported
        /// years, and a dashed forecast line. An empty table returns an empty list, so nothing is
        /// indexed on it.
        /// </summary>
        public List<object> GetSalePriceTrendChartData(DataTable dataTable)
        {
            var series = new List<object>();
            // With no rows there is nothing to chart, and the later loops would only add empty
            // series.
            if (dataTable.Rows.Count == 0) return series;
            var transactionSerie = new {name = "Transaction Volume", data = new List<object>(), color = "#2f5597", yAxis = 0, type = "column"};
            foreach (DataRow dr in dataTable.Rows)
            {
                // Points are objects with x, y and an extra tooltip field holding the transaction
                // count. The volume cell is passed through without conversion.
                transactionSerie.data.Add(new {x = dr["year"].ToString(), y = dr["volume"], tooltip = dr["numtransactions"]});
            }            
            series.Add(transactionSerie);
            
            var transactionTrendSerie = new {name = "12 Month Rolling Cap Rate", data = new List<object>(), color = "#c00000", yAxis = 1, type = "spline", dashStyle = "Solid", marker = new { enabled = false }};

            // Ends up holding the year of the last non-forecast row in table order, which lets the
            // forecast line start where the reported line ends.
            var lastYearReported = "";
            foreach (DataRow dr in dataTable.Rows)
            {
                object capRate = null;
                // Forecast rows keep a null point here, so both cap-rate series have one point per
                // year and line up on the x axis.
                if (dr["isforecast"].ToString() == "0")
                {
                    if (dr["caprate"].ToString().Length > 0)
                    {
                        // An unboxing cast, so caprate must be a decimal column. For example,
                        // 0.065 becomes 6.5.
                        capRate = (decimal)dr["caprate"] * 100;
                    }
                    lastYearReported = dr["year"].ToString();
                }
                
                transactionTrendSerie.data.Add(new {x = dr["year"].ToString(), y = capRate});
            }
            series.Add(transactionTrendSerie);
            
            // Same colour and axis as the reported line, drawn dashed.
            var transactionTrendForecastSerie = new {name = "Cap Rate Forecast", data = new List<object>(), color = "#c00000", yAxis = 1, type = "spline", dashStyle = "Dash", marker = new { enabled = false }};
            foreach (DataRow dr in dataTable.Rows)
            {
                object capRate = null;
                if (dr["caprate"].ToString().Length > 0)
                {
                    // Includes every forecast row plus the last reported year. With 2021 and 2022
                    // reported and 2023 forecast, the solid line covers 2021 to 2022 and the
                    // dashed line covers 2022 to 2023, so the two meet at 2022.
                    if (dr["isforecast"].ToString() == "1" || lastYearReported == dr["year"].ToString())
                    {
                        capRate = (decimal)dr["caprate"] * 100;
                    }
                }
                
                transactionTrendForecastSerie.data.Add(new {x = dr["year"].ToString(), y = capRate});
            }
            series.Add(transactionTrendForecastSerie);
            
            return series;
        }

        /// <summary>
        /// Returns one series of points holding every transaction with a non-null capRate, even
        /// when the table is empty. Points whose id does not match the given id are added first.
        /// Any matching rows are added after them in a fixed colour, so they come last in the data
        /// list. Values are multiplied by 100.
        /// </summary>
        public List<object> GetCapRateTrendChartData(DataTable dataTable, string id)
        {
            var series = new List<object>();
            // A lineWidth of 0 keeps the points from being joined by a line. The misspelt
            // streetAdress key is used as is in every point below.
            var otherTransactions = new { data = new List<object>(), name = "Estimated Going-In Cap Rate", dashStyle = 0, lineWidth = 0 };
            foreach (DataRow dr in dataTable.Rows)
            {
                // The id is compared as text, so it must match the id column's ToString output
                // exactly.
                if (dr["capRate"] != DBNull.Value && dr["id"].ToString() != id)
                {
                    otherTransactions.data.Add(new { x = dr["year"], y = (decimal) dr["capRate"] * 100, id = dr["id"].ToString(), streetAdress = dr["streetAddress"].ToString() });
                }
            }

            // A second pass over the same rows, so matching points are placed after all the others
            // whatever their row position.
            foreach (DataRow dr in dataTable.Rows)
            {
                if (dr["capRate"] != DBNull.Value && dr["id"].ToString() == id)
                {
                    otherTransactions.data.Add(new { x = dr["year"], y = (decimal) dr["capRate"] * 100, color="#003367", id = dr["id"].ToString(), streetAdress = dr["streetAddress"].ToString() });
                }
            }
            
            series.Add(otherTransactions);
            return series;
        }
        /// <summary>
        /// Works like the cap-rate chart but filters on salePrice and plots priceperunitofmeasure
        /// without scaling. It returns an empty list for an empty table, because the series name
        /// reads the first row.
        /// </summary>
        public List<object> GetSalesTransactionTrendChartData(DataTable dataTable, string id)
        {
            var series = new List<object>();
            if (dataTable.Rows.Count > 0)
            {
                // The unit in the series name comes from the first row and is assumed to be the
                // same in all rows.
                var otherTransactions = new { data = new List<object>(), name = $"Sale Price {dataTable.Rows[0]["unitofmeasure"]}", dashStyle = 0, lineWidth = 0 };
                foreach (DataRow dr in dataTable.Rows)
                {
                    if (dr["salePrice"] != DBNull.Value && dr["id"].ToString() != id)
                    {
                        otherTransactions.data.Add(new { x = dr["year"], y = dr["priceperunitofmeasure"], id = dr["id"].ToString(), streetAdress = dr["streetAddress"].ToString() });
                    }
                }

                foreach (DataRow dr in dataTable.Rows)
                {
                    if (dr["salePrice"] != DBNull.Value && dr["id"].ToString() == id)
                    {
                        otherTransactions.data.Add(new { x = dr["year"], y = dr["priceperunitofmeasure"], color="#003367", id = dr["id"].ToString(), streetAdress = dr["streetAddress"].ToString() });
                    }
                }
                
                series.Add(otherTransactions);
            }

            return series;
        }

        /// <summary>
        /// Adds up to three series (tax change, assessed value change, appraised value change),
        /// each switched on by a "1" flag in the first row only. Y values are passed through
        /// without scaling. An empty table or all flags off gives an empty list.
        /// </summary>
        public List<object> GetTaxHistoryChartData(DataTable dataTable)
        {
            var series = new List<object>();
            if (dataTable.Rows.Any())
            {
                // The flags are compared as text, so a flag cell holding true or 1.0 would not
                // match "1".
                if (dataTable.Rows[0]["hasTax"].ToString() == "1")
                {
                    var taxSerie = new { data = new List<object>(), name = "Tax Amount Increase" };
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        // Every row adds a point, including rows whose change value is DBNull.
                        taxSerie.data.Add(new { x =  dr["year"], y = dr["taxChange"]});
                    }

                    series.Add(taxSerie);
                }
                if (dataTable.Rows[0]["hasAssesedValue"].ToString() == "1")
                {
                    var assessedValueSerie = new { data = new List<object>(), name = "Assessed Amount" };
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        assessedValueSerie.data.Add(new { x =  dr["year"], y = dr["assesedValueChange"]});
                    }

                    series.Add(assessedValueSerie);
                }

                if (dataTable.Rows[0]["hasAppraisedValue"].ToString() == "1")
                {
                    var appraisedValueSeries = new { data = new List<object>(), name = "Appraised Value" };
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        appraisedValueSeries.data.Add(new { x =  dr["year"], y = dr["appraisedValueChange"]});
                    }

                    series.Add(appraisedValueSeries);
                }            
            }
            return series;
        }
        
        /// <summary>
        /// Overwrites fields on the given options object, so that object must already have chart,
        /// title and plotOptions.series members. Each caller passes the options of a newly created
        /// chart model.
        /// </summary>
        private byte[] GetChartImage(List<object> series, dynamic chartOptions)
        {
            _logger.LogTrace("Entering: {@CurrentMethod}", GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // Width and height are set as strings, and the same size applies to every chart type.
            chartOptions.chart.width = "1100";
            chartOptions.chart.height = "325";
            chartOptions.title.text = "";
            // Animation is turned off because the server renders one static image.
            chartOptions.plotOptions.series.animation = false;
            // The series list is turned into a JToken so that it serializes as part of the options
            // object together with the other fields.
            chartOptions.series = JToken.FromObject(series);
            
            var stringResult = JsonConvert.SerializeObject(chartOptions);
            var chartImage = RenderChart(stringResult);
            _logger.LogTrace("Exiting: {@CurrentMethod}", GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
            return chartImage;
        }
        
        /// <summary>
        /// Each image method only chooses the chart model, and all shared settings come from
        /// GetChartImage. The series passed in is expected to come from the matching Get…ChartData
        /// method.
        /// </summary>
        public byte[] GetRentAndVacancyChartImage(List<object> series)
        {
            return GetChartImage(series, new Models.HighCharts.RentAndVacancyTrendChart().ChartOptions);
        }

        public byte[] GetMetroSubmarketChartImage(List<object> series)
        {
            return GetChartImage(series, new Models.HighCharts.MetroSubmarketChart().ChartOptions);
        }

        public byte[] GetMetroSubmarketVacancyChartImage(List<object> series)
        {
            return GetChartImage(series, new Models.HighCharts.MetroSubmarketVacancyChart().ChartOptions);
        }

        public byte[] GetSalePriceTrendChartImage(List<object> series)
        {
            return GetChartImage(series, new Models.HighCharts.SalePriceTrendChart().ChartOptions);
        }
        
        public byte[] GetCapRateTrendChartImage(List<object> series)
        {
            return GetChartImage(series, new Models.HighCharts.CapRateTrendChart().ChartOptions);
        }

        public byte[] GetSalesTransactionTrendChartImage(List<object> series)
        {
            return GetChartImage(series, new Models.HighCharts.SalesTransactionTrendChart().ChartOptions);
        }

        public byte[] GetTaxHistoryChartImage(List<object> series)
        {
	        return GetChartImage(series, new Models.HighCharts.TaxHistoryChart().ChartOptions);
        }
        
        /// <summary>
        /// Turns the grouped rows used by GetMetroSubmarketChartData into a wide table: one Year
        /// column plus one column per display name, with each row holding one year's values. Values
        /// are not multiplied by 100 here, unlike the chart series.
        /// </summary>
        public ChartDataTableDto GetMetroSubmarketChartDataTable(DataTable dataTable, string dataColumn, string chartTitle)
        {
	        var chartDataTable = new ChartDataTableDto();
	        chartDataTable.FileName = "DalberexMetroTrend.xlsx";
	        chartDataTable.TabName = "Metro/Submarket";
	        chartDataTable.ChartTitle = chartTitle;
	        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Year" });

			var priorDisplayname = "";

			// Holds the row position within the current display-name group, and goes back to 0
			// whenever a new group starts.
			var i = 0;
			foreach (DataRow dr in dataTable.Rows)
			{
				if (dr["displayname"].ToString() != priorDisplayname)
				{
					priorDisplayname = dr["displayname"].ToString();
					chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = dr["displayname"].ToString(), Format = "calcPercentToOneDecimal" });
					i = 0;
				}

				// Only the first group, or a group longer than every earlier one, creates new rows
				// and writes their year. Later groups add their value to existing rows by
				// position, so every group must list the same years in the same order. For
				// example, A/2019, A/2020, B/2019, B/2020 give [2019, a1, b1] and [2020, a2, b2].
				if (i == chartDataTable.Rows.Count)
				{
					chartDataTable.Rows.Add(new List<object>());
					chartDataTable.Rows[i].Add(dr["year"]);
				}

				double? rate = null;
				if (dr[dataColumn].ToString().Length > 0)
				{
					rate = Convert.ToDouble(dr[dataColumn]) ;
				}

				chartDataTable.Rows[i].Add(rate);

				i++;

			}

			return chartDataTable;
        }
        
        /// <summary>
        /// Chooses the same measures the rent and vacancy chart can show, but decides in a
        /// different way. If the first row has no property rent, the property entries are dropped
        /// from both lists. Otherwise the region entries are dropped. Either way, three candidates
        /// remain for each measure. Cells are copied without conversion, and an empty table yields
        /// a DTO without columns or rows.
        /// </summary>
        public ChartDataTableDto GetRentAndVacancyChartDataTable(DataTable dataTable)
        {
	        var chartDataTable = new ChartDataTableDto();
	        chartDataTable.FileName = "DalberexRentVacancyTrend.xlsx";
	        chartDataTable.TabName = "Leasing Activity";
	        if (dataTable.Rows.Any())
	        {
		        var rentArray = new List<KeyValuePair<string, string>>
		        {
			        new KeyValuePair<string, string>("proprent", "Property Asking Rent"), 
			        new KeyValuePair<string, string>("subrent", $"{dataTable.Rows[0]["msaname"]}, {dataTable.Rows[0]["subname"]} Asking Rent"), 
			        new KeyValuePair<string, string>("msarent", $"{dataTable.Rows[0]["msaname"]} Asking Rent"), 
			        new KeyValuePair<string, string>("regionrent", $"{dataTable.Rows[0]["regionname"]} Asking Rent")
		        };
		        var vacancyArray = new List<KeyValuePair<string, string>>
		        {
			        new KeyValuePair<string, string>("propvac", "Property Vacancy Rate"), 
			        new KeyValuePair<string, string>("subvac", $"{dataTable.Rows[0]["msaname"]}, {dataTable.Rows[0]["subname"]} Vacancy Rate"),
			        new KeyValuePair<string, string>("msavac", $"{dataTable.Rows[0]["msaname"]} Vacancy Rate"), 
			        new KeyValuePair<string, string>("regionvac", $"{dataTable.Rows[0]["regionname"]} Vacancy Rate")
		        };

		        // Only proprent decides which vacancy entry is dropped as well, so propvac is
		        // removed or kept together with proprent.
		        if (dataTable.Rows[0][rentArray[0].Key].ToString() == "")
		        {
			        rentArray.RemoveAt(0);
			        vacancyArray.RemoveAt(0);
		        }
		        else
		        {
			        rentArray.RemoveAt(3);
			        vacancyArray.RemoveAt(3);
		        }

		        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Year" });

		        // Columns are added only for measures whose first-row cell is non-empty. The row
		        // loop below repeats the same test on the first row, so every row lines up with
		        // the headers.
		        foreach (var col in rentArray)
		        {
			        if (dataTable.Rows[0][col.Key].ToString() != "")
			        {
				        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = col.Value, Format = "getDollarRounded" });
			        }
		        }

		        foreach (var col in vacancyArray)
		        {
			        if (dataTable.Rows[0][col.Key].ToString() != "")
			        {
				        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = col.Value, Format = "calcPercentToOneDecimal" });
			        }
		        }

		        // Each row is year, then rent values, then vacancy values, in the same order as
		        // the headers.
		        foreach (DataRow dr in dataTable.Rows)
		        {
			        var dataRow = new List<object> { dr["year"] };
			        foreach (var col in rentArray)
			        {
				        if (dataTable.Rows[0][col.Key].ToString() != "")
				        {
					        dataRow.Add(dr[col.Key]);
				        }
			        }

			        foreach (var col in vacancyArray)
			        {
				        if (dataTable.Rows[0][col.Key].ToString() != "")
				        {
					        dataRow.Add(dr[col.Key] );
				        }
			        }

			        chartDataTable.Rows.Add(dataRow);
		        }
	        }
	        return chartDataTable;
        }
        
        /// <summary>
        /// Always adds five columns, even for an empty table. Each row places caprate under either
        /// the rolling column or the forecast column. The other column gets an empty string, so a
        /// row never has both filled.
        /// </summary>
        public ChartDataTableDto GetSalePriceTrendChartDataTable(DataTable dataTable)
        {
	        var chartDataTable = new ChartDataTableDto();
	        chartDataTable.FileName = "DalberexSalesTrend.xlsx";
	        chartDataTable.TabName = "Valuation";
	        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Year" });
	        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Number Of Transactions", Format = "getNumberRounded" });
	        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Transaction Volume", Format = "getDollarRounded" });
	        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "12 Month Rolling Cap Rate", Format = "calcPercentToOneDecimal" });
	        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Cap Rate Forecast", Format = "calcPercentToOneDecimal" });

	        foreach (DataRow dr in dataTable.Rows)
	        {
		        var dataRow = new List<object>{dr["year"], dr["numtransactions"], dr["volume"]};
		        // Any isforecast value other than "0" goes to the forecast column. The chart, by
		        // contrast, needs exactly "1".
		        if (dr["isforecast"].ToString() == "0")
		        {
			        dataRow.Add(dr["caprate"]);
			        dataRow.Add("");
		        }
		        else
		        {
			        dataRow.Add("");
			        dataRow.Add(dr["caprate"]);
		        }
		        chartDataTable.Rows.Add(dataRow);
	        }

	        return chartDataTable;
        }
        
        /// <summary>
        /// Lists every row, including rows with a null cap rate or matching the highlighted id,
        /// which the chart filters or reorders. The caprate cell is copied without being multiplied
        /// by 100.
        /// </summary>
        public ChartDataTableDto GetCapRateTrendChartDataTable(DataTable dataTable)
        {
	        var chartDataTable = new ChartDataTableDto();
	        chartDataTable.FileName = "DalberexCapRateTrend.xlsx";
	        chartDataTable.TabName = "Valuation";
	        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Year" });
	        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Address"});
	        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Estimated Going-In Cap Rate", Format = "calcPercentToOneDecimal" });

	        foreach (DataRow dr in dataTable.Rows)
	        {
		        // The address is converted to text here, while year and caprate keep their cell
		        // types.
		        var dataRow = new List<object>{dr["year"], dr["streetAddress"].ToString(), dr["caprate"]};
		        chartDataTable.Rows.Add(dataRow);
	        }

	        return chartDataTable;
        }

        /// <summary>
        /// With rows present, it builds a Year, Address and sale-price table, taking the unit in
        /// the price header from the first row. Unlike the chart, it keeps rows whose salePrice is
        /// null.
        /// </summary>
        public ChartDataTableDto GetSalesTransactionTrendChartDataTable(DataTable dataTable)
        {
	        var chartDataTable = new ChartDataTableDto();
	        chartDataTable.FileName = "DalberexSalesTrend.xlsx";
	        chartDataTable.TabName = "Valuation";
	        if (dataTable.Rows.Any())
	        {
		        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Year" });
		        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Address" });
		        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = $"Sale Price {dataTable.Rows[0]["unitofmeasure"]}", Format = "getDollarRounded" });

		        foreach (DataRow dr in dataTable.Rows)
		        {
			        var dataRow = new List<object> { dr["year"], dr["streetAddress"].ToString(), dr["priceperunitofmeasure"] };
			        chartDataTable.Rows.Add(dataRow);
		        }
	        }
			return chartDataTable;
        }

        /// <summary>
        /// Adds a value column and a change column for each kind (tax, assessed, appraised) whose
        /// first-row flag is "1". The same flags are checked again for each row, so row cells line
        /// up with the headers. Cells are stored as strings, with DBNull stored as null.
        /// </summary>
        public ChartDataTableDto GetTaxHistoryChartDataTable(DataTable dataTable)
        {
	        var chartDataTable = new ChartDataTableDto();
	        chartDataTable.FileName = "DalberexTaxTrend.xlsx";
	        chartDataTable.TabName = "Tax History";
	        if (dataTable.Rows.Any())
	        {
		        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Year" });
		        // The flags are read from the first row only and apply to the whole table.
		        if (dataTable.Rows[0]["hasTax"].ToString() == "1")
		        {
			        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Tax Amount", Format = "getDollarRounded" });
			        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Tax Amount Change", Format = "calcPercentToOneDecimal" });

		        }
		        if (dataTable.Rows[0]["hasAssesedValue"].ToString() == "1")
		        {
			        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Assessed Value", Format = "getDollarRounded" });
			        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Assessed Value Change", Format = "calcPercentToOneDecimal" });
		        }

		        if (dataTable.Rows[0]["hasAppraisedValue"].ToString() == "1")
		        {
			        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Appraised Value", Format = "getDollarRounded" });
			        chartDataTable.Columns.Add(new ChartDataTableColumnDto { Label = "Appraised Value Change", Format = "calcPercentToOneDecimal" });
		        }

		        foreach (DataRow dr in dataTable.Rows)
		        {
			        var dataRow = new List<object>{dr["year"].ToString()};
			        if (dataTable.Rows[0]["hasTax"].ToString() == "1")
			        {
				        // DBNull is turned into null rather than into the empty string ToString
				        // would give, so a missing value stays distinct from an empty one.
				        dataRow.Add(dr["tax"].Equals(DBNull.Value) ? null : dr["tax"].ToString());
				        dataRow.Add(dr["taxChange"].Equals(DBNull.Value) ? null : dr["taxChange"].ToString());
			        }
			        if (dataTable.Rows[0]["hasAssesedValue"].ToString() == "1")
			        {
				        dataRow.Add(dr["assesedValue"].Equals(DBNull.Value) ? null : dr["assesedValue"].ToString());
				        dataRow.Add(dr["assesedValueChange"].Equals(DBNull.Value) ? null : dr["assesedValueChange"].ToString());
			        }
			        if (dataTable.Rows[0]["hasAppraisedValue"].ToString() == "1")
			        {
				        dataRow.Add(dr["appraisedValue"].Equals(DBNull.Value) ? null : dr["appraisedValue"].ToString());
				        dataRow.Add(dr["appraisedValueChange"].Equals(DBNull.Value) ? null : dr["appraisedValueChange"].ToString());
			        }

			        chartDataTable.Rows.Add(dataRow);
		        }
	        }

	        return chartDataTable;
        }
    }
}
