using System;
using System.Security.Cryptography;
using System.Text;

namespace WeldeVik.Models.GoogleMapImage
{
    public class GoogleMapImage
    {
        private const string KeyString = "YOUR_URL_SIGNING_KEY";

        /// <summary>
        /// Scheme and host of the maps web service the image URLs point at; Program sets it from the mapsServer setting.
        /// </summary>
        public static string Server { get; set; } = "https://maps.googleapis.com";

        /// <summary>
        /// Appends an HMAC-SHA1 signature over path and query; the key is stored in URL-safe
        /// base64, and the signature is emitted in that same alphabet.
        /// </summary>
        public static string SignUrl(String url)
        {
            var encoding = new ASCIIEncoding();

            // converting key to bytes will throw an exception, need to replace '-' and '_' characters first.
            var usablePrivateKey = KeyString.Replace("-", "+").Replace("_", "/");
            var privateKeyBytes = Convert.FromBase64String(usablePrivateKey);

            // '#' would otherwise start a fragment and drop the rest from the signed query; url
            // must be absolute or Uri throws.
            var uri = new Uri(url.Replace("#", "%23"));

            // compute the hash
            var urlBytes = encoding.GetBytes(uri.LocalPath + uri.Query);
            using var algorithm = new HMACSHA1(privateKeyBytes);
            var hash = algorithm.ComputeHash(urlBytes);

            // convert the bytes to string and make url-safe
            var signature = Convert.ToBase64String(hash).Replace("+", "-").Replace("/", "_");

            // Return Url and Signature
            return uri.Scheme + "://" + uri.Host + uri.LocalPath + uri.Query + "&signature=" + signature;
        }
    }
}
