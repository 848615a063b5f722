/*
 * Holds the main search filters and turns map areas into well-known-text geometry. The constructor
 * starts with no viewport, no custom polygons and no sectors, square-foot sizing, an empty MSA id,
 * and latitude and longitude of "0"; every range bound starts null. GetMapViewPortPolygonAsString
 * turns the viewport rectangle into a closed POLYGON, and GetCustomPolygonAsString turns the drawn
 * polygons into a MULTIPOLYGON. Each returns null when there is nothing to draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Destructurama.Attributed;

namespace WeldeVik.Models.UserFilters
{
    public class PrimaryUserFiltersDto
    {
        public PrimaryUserFiltersDto()
        {
            ViewPort = null;
            CustomPolygon = new List<List<PointDto>>();
            SectorId = new Dictionary<string, bool>();
            SizeType = SizeTypes.Sqft;
            MsaId = "";
            Lat = "0";
            Lng = "0";
            SuppressNonEntitled = false;
        }
        public  ViewPortDto ViewPort { get; set; }
        public List<List<PointDto>> CustomPolygon { get; set; }
        public  SizeTypes SizeType { get; set; }
        public  String PlaceId { get; set; }
        public  String Lat { get; set; }
        public  String Lng { get; set; }
        public  String PreferredSectorId { get; set; }
        public  String MsaId { get; set; }
        public  String Contacts { get; set; }
        public  bool SuppressNonEntitled { get; set; }
        public  Dictionary<String, bool> SectorId { get; set; }

        /// <summary>
        /// Low/High pairs are kept as raw strings, null when no bound was set.
        /// </summary>
        public  String SizeSqftLow { get; set; }
        public  String SizeSqftHigh { get; set; }
        public  String SizeUnitLow { get; set; }
        public  String SizeUnitHigh { get; set; }
        public  String YearBuiltLow { get; set; }
        public  String YearBuiltHigh { get; set; }
        public  String RentPsfLow { get; set; }
        public  String RentPsfHigh { get; set; }
        public  String RentPerUnitLow { get; set; }
        public  String RentPerUnitHigh { get; set; }
        public  String SalePriceLow { get; set; }
        public  String SalePriceHigh { get; set; }
        public  String SaleDateJulianLow { get; set; }
        public  String SaleDateJulianHigh { get; set; }

        /// <summary>
        /// Builds the ring from the two stored corners: north-east, north-west, south-west,
        /// south-east, then the first point again, because a WKT ring must end where it starts.
        /// Each point is written longitude first and then latitude, separated by a space, and
        /// points are joined by commas.
        /// </summary>
        public String GetMapViewPortPolygonAsString()
        {
            string polygonStr = null;
            if (ViewPort is null) return polygonStr;

            var pointsList = new List<PointDto>()
            {
                new PointDto(this.ViewPort.NorthEast.Lat, this.ViewPort.NorthEast.Lng),
                new PointDto(this.ViewPort.NorthEast.Lat, this.ViewPort.SouthWest.Lng),
                new PointDto(this.ViewPort.SouthWest.Lat, this.ViewPort.SouthWest.Lng),
                new PointDto(this.ViewPort.SouthWest.Lat, this.ViewPort.NorthEast.Lng) 
            };
            if (!pointsList.Any()) return polygonStr;
            
            pointsList.Add(pointsList[0]); // Close the loop
              
            var pointsCoordString = pointsList.Select(pt => $"{pt.Lng} {pt.Lat}")
                .Aggregate((finalStr, item) => $"{finalStr},{item}");
            polygonStr = $"POLYGON(( {pointsCoordString} ))";
            return polygonStr;
        }
        
        /// <summary>
        /// Each inner list becomes one ring written as given, so rings must already be closed, and
        /// an empty inner list makes Aggregate throw. Example: two rings give MULTIPOLYGON(((lng
        /// lat,lng lat,...)),((lng lat,...))).
        /// </summary>
        public String GetCustomPolygonAsString()
        {
            string polygonStr = null;
            if (this.CustomPolygon.Count <= 0) return polygonStr;
            
            var polygonStrArray = this.CustomPolygon.Select(aPolygon =>
                aPolygon.Select(pt => $"{pt.Lng} {pt.Lat}").Aggregate((finalStr, item) => $"{finalStr},{item}"));

            polygonStrArray = polygonStrArray.Select(t => "((" + t + "))");
            var polygonArrayString = polygonStrArray.Aggregate((finalStr, item) => $"{finalStr},{item}");
            polygonStr = $"MULTIPOLYGON({polygonArrayString})";
            return polygonStr;
        }
        
        public enum SizeTypes { Sqft, Unit }
  
    }
}
