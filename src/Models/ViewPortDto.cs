/*
 * Stores a map viewport as two corner points and can expand it into all four corners.
 */
using System.Collections.Generic;

namespace WeldeVik.Models
{

   /// <summary>
   /// Used to hold models that return a viewport of a specific state
   /// </summary>
        public class ViewPortDto{
      
      public ViewPortDto(PointDto northEast, PointDto southWest)
      {
         NorthEast = northEast;
         SouthWest = southWest;
      }

      public PointDto NorthEast { get; set; }
      public PointDto SouthWest { get; set; }


      /// <summary>
      /// Returns north-west, south-west, south-east, north-east in that order without repeating the
      /// first point; e.g. NE (40, -100) and SW (30, -110) give (40, -110), (30, -110), (30, -100),
      /// (40, -100).
      /// </summary>
      public List<PointDto> GetViewPortAsPointList()
      {
         var rtn = new List<PointDto>
         {
            new PointDto(NorthEast.Lat, SouthWest.Lng),
            new PointDto(SouthWest.Lat, SouthWest.Lng),
            new PointDto(SouthWest.Lat, NorthEast.Lng),
            new PointDto(NorthEast.Lat, NorthEast.Lng)
         };



         return rtn;
      }

   }

}
