/*
 * Builds signed static-map image URLs that draw a place's polygon parts in red, at thumbnail and
 * full sizes. Each URL getter passes its size and MPoly to BuildImageUrl, which adds one path per
 * part listing its points as latitude,longitude. If the URL reaches 8192 characters, it retries
 * with a sparser sample of points. The finished URL is signed by GoogleMapImage.SignUrl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldeVik.Models.Place;

namespace WeldeVik.Models.GoogleMapImage
{
    public class StaticMapDto
    {
        /// <summary>
        /// Default sizes are 200x120 for the thumbnail and 540x360 for the full image. MPoly starts
        /// empty, so the URLs then carry no path.
        /// </summary>
        public StaticMapDto()
        {
            ImageThumbnailHeight = 120;
            ImageThumbnailWidth = 200;
            ImageHeight = 360;
            ImageWidth = 540;
            MPoly = new List<List<PointDto>>();
        }

        public StaticMapDto(PlaceDto placeDto, List<List<PointDto>> mPoly)
            : this()
        {
            PlaceDto = placeDto;
            MPoly = mPoly;
        }

        public int ImageThumbnailHeight { get; set; }

        public int ImageThumbnailWidth { get; set; }

        public int ImageHeight { get; set; }

        public int ImageWidth { get; set; }

        public List<List<PointDto>> MPoly { get; set; }

        /// <summary>
        /// Google maps descriptions for this format, specially how to work with url path/coordinates
        /// https://developers.google.com/maps/documentation/maps-static/dev-guide
        /// "path" under "Drawing Paths, Ploygons and circles"
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="mpoly"></param>
        /// <param name="polyReduceFactor"></param>
        /// <returns></returns>
        private static string BuildImageUrl(int width, int height, List<List<PointDto>> mpoly, int polyReduceFactor)
        {
            var url = GoogleMapImage.Server + "/maps/api/staticmap?";
            url = url + "&size=" + width + "x" + height;
            url = url + "&client=YOUR_MAPS_CLIENT_ID";
            if (mpoly.Count > 0)
            {
                foreach (var emp in mpoly)
                {
                    // Keeps every polyReduceFactor-th point, starting at index 0. A 10-point part
                    // keeps all 10 points at factor 1, and indices 0, 2, 4, 6 and 8 at factor 2.
                    var mPoly = emp.Where((x, i) => i%polyReduceFactor == 0);
                    url = url + "&path=color:red|weight:1|fillcolor:red";

                    foreach (var mpPt in mPoly)
                    {
                        // Invariant formatting writes decimals with '.', so the separator can't be
                        // confused with the comma between latitude and longitude.
                        url = url + FormattableString.Invariant($"|{mpPt.Lat},{mpPt.Lng}");
                    }
                }
            }

            // Once every part is down to its first point, a larger factor cannot shorten the URL.
            if (url.Length >= 8192 && mpoly.Any(part => part.Count > polyReduceFactor))
            {
                // Each retry rebuilds the whole URL from the full point lists, raising the factor
                // by one each time until the URL fits.
                return BuildImageUrl(width, height, mpoly, polyReduceFactor + 1);
            }
            return GoogleMapImage.SignUrl(url);
        }

        public PlaceDto PlaceDto { get; set; }

        public string ImageThumbnailUrl
        {
            get
            {
                var url = BuildImageUrl(ImageThumbnailWidth, ImageThumbnailHeight, MPoly, 1);
                return url;
            }
        }

        public string ImageUrl
        {
            get
            {
                var url = BuildImageUrl(ImageWidth, ImageHeight, MPoly, 1);
                return url;
            }
        }
    }
}
