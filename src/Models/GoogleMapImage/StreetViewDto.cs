/*
 * Builds signed street-view image and metadata URLs for one property, at thumbnail and full sizes.
 * The DataRow constructor fills in the address and any stored camera settings. The getters pass a
 * size to BuildImageUrl or BuildImageMetadataUrl. Both use the same coordinate check to choose
 * between the stored settings and the address, then add the client parameter and sign through
 * GoogleMapImage.SignUrl.
 */
using System;
using System.Data;

namespace WeldeVik.Models.GoogleMapImage
{
    public class StreetViewDto
    {
        public StreetViewDto()
        {
            ImageThumbnailHeight = 120;
            ImageThumbnailWidth = 200;
            ImageHeight = 360;
            ImageWidth = 540;
        }

        /// <summary>
        /// Chains to the parameterless constructor for the default sizes, then reads the row. Every
        /// column named below must exist in the row's table, or the indexer throws.
        /// </summary>
        public StreetViewDto(DataRow dataRow)
            : this()
        {
            // A DBNull part turns into an empty string here, so a row with no zip still gives an
            // address, just with a trailing space.
            Address = dataRow["streetAddress"] + " " + dataRow["city"]
                      + " " + dataRow["state"] + " " + dataRow["zip"];
            if (dataRow["imageheading"] != DBNull.Value)
            {
                Imageheading = Convert.ToDouble(dataRow["imageheading"]);
            }

            if (dataRow["imagepitch"] != DBNull.Value)
            {
                Imagepitch = Convert.ToDouble(dataRow["imagepitch"]);
            }

            if (dataRow["imagezoom"] != DBNull.Value)
            {
                Imagezoom = Convert.ToDouble(dataRow["imagezoom"]);
            }

            if (dataRow["imagefov"] != DBNull.Value)
            {
                Imagefov = Convert.ToDouble(dataRow["imagefov"]);
            }

            if (dataRow["imagelatitude"] != DBNull.Value)
            {
                Imagelatitude = Convert.ToDouble(dataRow["imagelatitude"]);
            }

            if (dataRow["imagelongitude"] != DBNull.Value)
            {
                Imagelongitude = Convert.ToDouble(dataRow["imagelongitude"]);
            }
        }

        public string Address { get; set; }

        public int ImageThumbnailHeight { get; set; }

        public int ImageThumbnailWidth { get; set; }

        public int ImageHeight { get; set; }

        public int ImageWidth { get; set; }

        public double Imageheading { get; set; }

        public double Imagepitch { get; set; }

        public double Imagezoom { get; set; }

        public double Imagefov { get; set; }

        public double Imagelatitude { get; set; }

        public double Imagelongitude { get; set; }

        /// <summary>
        /// Metadata is requested at the full image size, not the thumbnail size.
        /// </summary>
        public string ImageMetadataUrl
        {
            get
            {
                var url = BuildImageMetadataUrl(ImageWidth, ImageHeight);
                return url;
            }
        }

        public string BuildImageUrl(int width, int height)
        {
            var url = GoogleMapImage.Server + "/maps/api/streetview?source=outdoor&size=";
            url = url + width + "x" + height;
            // Stored coordinates take priority: the location becomes lat,lng, together with the
            // stored field of view, heading and pitch.
            if (HasDalberexDefinedImage())
            {
                url = url + "&location=";
                url = url + FormattableString.Invariant($"{Imagelatitude},{Imagelongitude}");
                url = url + "&fov=";
                url = url + FormattableString.Invariant($"{Imagefov}");
                url = url + "&heading=";
                url = url + FormattableString.Invariant($"{Imageheading}");
                url = url + "&pitch=";
                url = url + FormattableString.Invariant($"{Imagepitch}");
            }
            else
            {
                url = url + "&location=";
                // Escaping turns spaces and other reserved characters into percent codes; a space,
                // for example, becomes %20.
                url = url + Uri.EscapeDataString(Address);
            }
            url = url + "&client=YOUR_MAPS_CLIENT_ID";

            // SignUrl hashes the path and query with HMAC-SHA1 and appends the result as a
            // signature parameter, so every parameter must be added before this call.
            var staticMapUrl = GoogleMapImage.SignUrl(url);
            return staticMapUrl;
        }

        /// <summary>
        /// Builds the same parameters as BuildImageUrl but for the metadata endpoint. Change both
        /// methods together so they describe the same image.
        /// </summary>
        public string BuildImageMetadataUrl(int width, int height)
        {
            var url = GoogleMapImage.Server + "/maps/api/streetview/metadata?source=outdoor&size=";
            url = url + width + "x" + height;
            if (HasDalberexDefinedImage())
            {
                url = url + "&location=";
                url = url + FormattableString.Invariant($"{Imagelatitude},{Imagelongitude}");
                url = url + "&fov=";
                url = url + FormattableString.Invariant($"{Imagefov}");
                url = url + "&heading=";
                url = url + FormattableString.Invariant($"{Imageheading}");
                url = url + "&pitch=";
                url = url + FormattableString.Invariant($"{Imagepitch}");
            }
            else
            {
                url = url + "&location=";
                url = url + Uri.EscapeDataString(Address);
            }
            url = url + "&client=YOUR_MAPS_CLIENT_ID";

            var imageMetadataUrl = GoogleMapImage.SignUrl(url);
            return imageMetadataUrl;
        }

        /// <summary>
        /// Both coordinates must be non-zero. A null column reads as 0, so a point whose latitude
        /// or longitude is exactly 0 also falls back to the address.
        /// </summary>
        private bool HasDalberexDefinedImage()
        {
            return Math.Abs(Imagelatitude) > 0 && Math.Abs(Imagelongitude) > 0;
        }

        public string ImageThumbnailUrl
        {
            get
            {
                var url = BuildImageUrl(ImageThumbnailWidth, ImageThumbnailHeight);
                return url;
            }
        }

        public string ImageUrl
        {
            get
            {
                var url = BuildImageUrl(ImageWidth, ImageHeight);
                return url;
            }
        }
    }
}
