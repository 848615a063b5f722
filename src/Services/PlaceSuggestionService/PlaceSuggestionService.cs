/*
 * Looks up place suggestions for typed input and then the full detail of one chosen suggestion.
 * Suggestions come first from the database, through SQL files filled from a DotLiquid Hash. The
 * Google Places autocomplete service is asked only when the database returns no rows. Detail
 * lookup branches on the Source string that the suggestion methods stamped on each suggestion, so
 * a suggestion must come back with its Source, Id and PlaceType unchanged. The "mapsServer" and
 * "googleApiKey" configuration values are shared by both Google requests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using DotLiquid;
using WeldeVik.Models;
using WeldeVik.Models.PlaceSuggestion;
using WeldeVik.Services.DatabaseQueryService;
using WeldeVik.Services.PlaceService;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Terradue.GeoJson.Geometry;

namespace WeldeVik.Services.PlaceSuggestionService
{

    /// <summary>
    /// Has no mutable state of its own: every call reads only the injected configuration, query
    /// service and place service.
    /// </summary>
    public class PlaceSuggestionService : IPlaceSuggestionService
    {
        private readonly IConfiguration _configuration;
        private readonly IDatabaseQueryService _databaseQueryService;
        private readonly IPlaceService _placeService;

        public PlaceSuggestionService(IConfiguration configuration, IDatabaseQueryService databaseQueryService, IPlaceService placeService)
        {
            _configuration = configuration;
            _databaseQueryService = databaseQueryService;
            _placeService = placeService;
        }

        /// <summary>
        /// The two sources are never mixed. If the input matches three database rows, the result is
        /// those three Dalberex suggestions and no web request is made. Only when zero rows match
        /// is the Google predictions list returned instead.
        /// </summary>
        public List<PlaceSuggestionDto> GetSuggestions(string input)
        {
            var suggestions = new List<PlaceSuggestionDto>();

            var reisSuggestions = GetReisSuggestions(input);
            suggestions.AddRange(reisSuggestions);

            if (reisSuggestions.Count == 0)
            {
                var googleSuggestions = GetGoogleSuggestions(input);
                suggestions.AddRange(googleSuggestions);
            }

            return suggestions;
        }

        /// <summary>
        /// Source is compared against the enum member's name string, which is the same string the
        /// suggestion builders assign.
        /// </summary>
        public PlaceSuggestionDetailDto GetSuggestionDetail(PlaceSuggestionDto placeSuggestion)
        {
            PlaceSuggestionDetailDto placeSuggestionDetail;
            if (placeSuggestion.Source == PlaceSuggestionDto.Sources.Dalberex.ToString())
            {
                placeSuggestionDetail = GetReisSuggestionDetail(placeSuggestion);
            }
            else if (placeSuggestion.Source == PlaceSuggestionDto.Sources.Google.ToString())
            {
                placeSuggestionDetail = GetGoogleSuggestionDetail(placeSuggestion);
            }
            else
            {
                // Any Source other than Dalberex or Google is rejected before a property match is
                // attempted.
                throw new ArgumentNullException("Source");
            }

            // The property match is run on the finished detail, so it sees whatever Id, PlaceType
            // and location fields the chosen branch filled in.
            placeSuggestionDetail.PlaceId = _placeService.GetPropMatch(placeSuggestionDetail);
            return placeSuggestionDetail;
        }

        /// <summary>
        /// Unlike the suggestion overload, this one runs no property match and may return null when
        /// the point lies in no stored area.
        /// </summary>
        public PlaceSuggestionDetailDto GetSuggestionDetail(PointDto point)
        {
            var placeSuggestionDetail = GetReisSuggestionDetail(point);
            return placeSuggestionDetail;
        }
        
        /// <summary>
        /// The input is placed in the Hash under the key "input", which is the name the SQL
        /// template reads. Each row becomes one suggestion, in the order the query returns them.
        /// </summary>
        private List<PlaceSuggestionDto> GetReisSuggestions(string input)
        {
            var suggestions = new List<PlaceSuggestionDto>();

            var filterObject = new {input};
            var filterHash = Hash.FromAnonymousObject(filterObject, false);

            var dataTable = _databaseQueryService.ExecuteQuery("./Sql/getReisPlaceSuggestions.sql", filterHash);

            foreach (DataRow row in dataTable.Rows)
            {
                var reisPlaceSuggestion = new PlaceSuggestionDto
                {
                    Id = row["id"].ToString(),
                    Description = row["displaytext"].ToString(),
                    PlaceType = row["placetype"].ToString(),
                    Source = PlaceSuggestionDto.Sources.Dalberex.ToString()
                };

                suggestions.Add(reisPlaceSuggestion);
            }

            return suggestions;
        }

        private List<PlaceSuggestionDto> GetGoogleSuggestions(string input)
        {
            var suggestions = new List<PlaceSuggestionDto>();

            // The search is limited to country:us. A null input is sent as an empty string, and
            // the input is URL-escaped so spaces and ampersands cannot break the query string.
            var request = WebRequest.Create(_configuration["mapsServer"] + "/maps/api/place/autocomplete/json?components=country:us&input=" + Uri.EscapeDataString(input ?? string.Empty) + "&key=" + _configuration["googleApiKey"]);
            request.ContentType = "application/json; charset=utf-8";

            // GetResponse throws a WebException for an error HTTP status, so a failed request
            // surfaces to the caller rather than producing an empty list.
            var response = (HttpWebResponse) request.GetResponse();
            string result;
            using (var sr = new StreamReader(response.GetResponseStream() ?? throw new InvalidOperationException()))
            {
                result = sr.ReadToEnd();
            }
            var jsonObj = JObject.Parse(result);
            var predictions = jsonObj["predictions"];

            // Each prediction's PlaceType is only the first entry of its "types" array.
            for (var i = 0; i < predictions.Count(); i++)
            {
                var googlePlaceSuggestion = new PlaceSuggestionDto
                {
                    Id = predictions[i]["place_id"].ToString(),
                    Description = predictions[i]["description"].ToString(),
                    Source = PlaceSuggestionDto.Sources.Google.ToString(),
                    PlaceType = predictions[i]["types"][0].ToString()
                };

                suggestions.Add(googlePlaceSuggestion);
            }

            return suggestions;
        }

        /// <summary>
        /// The suggestion's PlaceType picks the SQL file: "apn" and "address" go to the property-id
        /// query, and everything else goes to the general one. Only the first returned row is read.
        /// The Description is carried over from the suggestion rather than taken from the row.
        /// </summary>
        private PlaceSuggestionDetailDto GetReisSuggestionDetail(PlaceSuggestionDto placeSuggestion)
        {
            var filterObject = new {id = placeSuggestion.Id};
            var filterHash = Hash.FromAnonymousObject(filterObject, false);

            var propIdPlaceTypes = new List<string> { "apn", "address" };

            var sql = propIdPlaceTypes.Contains(placeSuggestion.PlaceType)
                ? "./Sql/getPlaceSuggestionDetailByPropId.sql"
                : "./Sql/getPlaceSuggestionDetail.sql";

            var dataTable = _databaseQueryService.ExecuteQuery(sql, filterHash);

            var dataRow = dataTable.Rows[0];

            // ViewPortDto receives the north-east corner first and then the south-west corner,
            // with PointDto taking latitude before longitude.
            var placeSuggestionDetail = new PlaceSuggestionDetailDto
            {
                Id = dataRow["id"].ToString(),
                Source = PlaceSuggestionDto.Sources.Dalberex.ToString(),
                Description = placeSuggestion.Description,
                PlaceType = dataRow["placetype"].ToString(),
                ViewPort = new ViewPortDto(new PointDto(Convert.ToDouble(dataRow["north"]), Convert.ToDouble(dataRow["east"])),
                            new PointDto(Convert.ToDouble(dataRow["south"]), Convert.ToDouble(dataRow["west"])))
            };

            // A DBNull column renders as an empty string through ToString, so a missing sector
            // leaves SectorId at its default instead of setting an empty value.
            if (!string.IsNullOrEmpty(dataRow["sectorId"].ToString()))
            {
                placeSuggestionDetail.SectorId = dataRow["sectorId"].ToString();
            }

            // This check uses the placetype from the returned row, not the one on the incoming
            // suggestion. Property-like types get a single point, and every other type gets
            // polygons.
            if (propIdPlaceTypes.Contains(dataRow["placetype"].ToString()))
            {
                placeSuggestionDetail.LocationPoint = new PointDto(Convert.ToDouble(dataRow["latitude"]), Convert.ToDouble(dataRow["longitude"]));
            }
            else
            {
                // WKT stores coordinates as x then y, meaning longitude before latitude, so index
                // 1 feeds the latitude and index 0 the longitude. For example, a vertex "-122 37"
                // becomes PointDto(37, -122). Only ring 0, the outer ring of each polygon, is
                // copied, and each polygon gets its own list, filled by appending to the last list
                // added.
                var multiPolygon = (MultiPolygon) dataRow["shape"].ToString().WktToGeometry();

                foreach (var polygon in multiPolygon.Polygons)
                {
                    placeSuggestionDetail.LocationPolygon.Add(new List<PointDto>());
                    for (var i = 0; i < polygon.Coordinates[0].Count; i++)
                    {
                        placeSuggestionDetail.LocationPolygon[placeSuggestionDetail.LocationPolygon.Count - 1].Add(new PointDto(polygon.Coordinates[0][i][1], polygon.Coordinates[0][i][0]));

                    }
                }
            }

            return placeSuggestionDetail;
        }

        /// <summary>
        /// Looks up the stored area containing the given latitude and longitude. Unlike the
        /// id-based lookup, it always fills the polygon outline and never a single point. It also
        /// takes its Description from the row's displaytext column.
        /// </summary>
        private PlaceSuggestionDetailDto GetReisSuggestionDetail(PointDto point)
        {
            var filterObject = new { latitude = point.Lat, longitude = point.Lng };
            var filterHash = Hash.FromAnonymousObject(filterObject, false);


            var dataTable = _databaseQueryService.ExecuteQuery("./Sql/getPlaceSuggestionDetailByPoint.sql", filterHash);
            // A point that falls inside no stored area has no detail.
            if (dataTable.Rows.Count == 0)
            {
                return null;
            }
            var dataRow = dataTable.Rows[0];

            var placeSuggestionDetail = new PlaceSuggestionDetailDto
            {
                Id = dataRow["id"].ToString(),
                Source = PlaceSuggestionDto.Sources.Dalberex.ToString(),
                Description = dataRow["displaytext"].ToString(),
                PlaceType = dataRow["placetype"].ToString(),
                ViewPort = new ViewPortDto(new PointDto(Convert.ToDouble(dataRow["north"]), Convert.ToDouble(dataRow["east"])),
                    new PointDto(Convert.ToDouble(dataRow["south"]), Convert.ToDouble(dataRow["west"])))
            };


            // The same conversion as the id-based lookup applies here: longitude and latitude are
            // swapped into PointDto order, and only the outer ring of each polygon is kept.
            var multiPolygon = (MultiPolygon)dataRow["shape"].ToString().WktToGeometry();

            foreach (var polygon in multiPolygon.Polygons)
            {
                placeSuggestionDetail.LocationPolygon.Add(new List<PointDto>());
                for (var i = 0; i < polygon.Coordinates[0].Count; i++)
                {
                    placeSuggestionDetail.LocationPolygon[placeSuggestionDetail.LocationPolygon.Count - 1].Add(new PointDto(polygon.Coordinates[0][i][1], polygon.Coordinates[0][i][0]));

                }
            }

            return placeSuggestionDetail;
        }

        /// <summary>
        /// Asks the Places details endpoint about the suggestion's place id. The Id is then taken
        /// from the response's place_id, and PlaceType from the first entry of its "types" array.
        /// Description still comes from the original suggestion.
        /// </summary>
        private PlaceSuggestionDetailDto GetGoogleSuggestionDetail(PlaceSuggestionDto placeSuggestion)
        {
            var placeSuggestionDetail = new PlaceSuggestionDetailDto();

            var request = WebRequest.Create(_configuration["mapsServer"] + "/maps/api/place/details/json?placeid=" + placeSuggestion.Id + "&key=" + _configuration["googleApiKey"]);
            request.ContentType = "application/json; charset=utf-8";
            var response = (HttpWebResponse)request.GetResponse();
            string result;
            using (var sr = new StreamReader(response.GetResponseStream() ?? throw new InvalidOperationException()))
            {
                result = sr.ReadToEnd();
            }
            var jsonObj = JObject.Parse(result);
            var viewPort = jsonObj["result"]["geometry"]["viewport"];
            placeSuggestionDetail.Id = jsonObj["result"]["place_id"].ToString();
            placeSuggestionDetail.Description = placeSuggestion.Description;
            placeSuggestionDetail.PlaceType = jsonObj["result"]["types"][0].ToString();
            placeSuggestionDetail.Source = PlaceSuggestionDto.Sources.Google.ToString();
            // The JSON numbers are read through their string form with the invariant culture. This
            // way "37.77" parses as 37.77 even when the server culture uses a comma as the decimal
            // separator.
            placeSuggestionDetail.ViewPort = new ViewPortDto(new PointDto(Convert.ToDouble(viewPort["northeast"]["lat"].ToString()
                                                                                , System.Globalization.CultureInfo.InvariantCulture)
                                                                        , Convert.ToDouble(viewPort["northeast"]["lng"].ToString()
                                                                                , System.Globalization.CultureInfo.InvariantCulture))
                                                            , new PointDto(Convert.ToDouble(viewPort["southwest"]["lat"].ToString()
                                                                                , System.Globalization.CultureInfo.InvariantCulture)
                                                                        , Convert.ToDouble(viewPort["southwest"]["lng"].ToString()
                                                                                , System.Globalization.CultureInfo.InvariantCulture)));

            // Google detail always yields a single location point and never a polygon outline.
            placeSuggestionDetail.LocationPoint = new PointDto(Convert.ToDouble(jsonObj["result"]["geometry"]["location"]["lat"].ToString()
                                                                            , System.Globalization.CultureInfo.InvariantCulture)
                                                            ,Convert.ToDouble(jsonObj["result"]["geometry"]["location"]["lng"].ToString()
                                                                            , System.Globalization.CultureInfo.InvariantCulture));

            return placeSuggestionDetail;
        }
    }
}
