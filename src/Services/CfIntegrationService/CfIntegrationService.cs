/*
 * Fetches a URL on behalf of the current browser request by copying its incoming cookies onto an
 * outgoing HttpWebRequest under a fixed cookie domain. GetHtmlStringFromUrl returns only the body
 * text, while Authenticate also returns the cookies the remote server set, wrapped in
 * AuthenticationRequest. Both methods send a single request and read the whole response into a
 * string, which stays empty when there is no response stream.
 */
using System;
using System.IO;
using System.Net;
using Microsoft.AspNetCore.Http;
using WeldeVik.Util;
using Microsoft.AspNetCore.CookiePolicy;

namespace WeldeVik.Services.CfIntegrationService
{
    public class CfIntegrationService : ICfIntegrationService
    {

        public string GetHtmlStringFromUrl(string url, IRequestCookieCollection cookies)
        {
            var webRequest = (HttpWebRequest) WebRequest.Create(url);
            webRequest.CookieContainer = new CookieContainer();

            foreach (var pair in cookies)
            {
                // A cookie name or value the Cookie class rejects throws here and ends the call,
                // unlike in Authenticate.
                var newCookie = new Cookie(pair.Key, pair.Value, "", ".portal.example");
                webRequest.CookieContainer.Add(newCookie);
            }
            // GetResponse throws a WebException for error status codes, so those never reach the
            // reading code.
            var webResponse = (HttpWebResponse)webRequest.GetResponse();
            var responseData = "";
            
            var reader = webResponse.GetResponseStream();
            if (reader != null)
            {
                using (var sr = new StreamReader(reader))
                {
                    responseData = sr.ReadToEnd();
                }
            }


            return responseData;
        }


        public AuthenticationRequest Authenticate(string url, IRequestCookieCollection requestCookies)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.CookieContainer = new CookieContainer();

            foreach (var pair in requestCookies)
            {
                // A cookie the container rejects is skipped so the remaining cookies are still
                // sent.
                try
                {
                    var newCookie = new Cookie(pair.Key, pair.Value, "", ".portal.example");
                    webRequest.CookieContainer.Add(newCookie);
                }
                catch (Exception)
                {
                    //Ignore
                }
            }
            var webResponse = (HttpWebResponse)webRequest.GetResponse();
            var responseData = "";

            var reader = webResponse.GetResponseStream();


            if (reader != null)
            {
                using (var sr = new StreamReader(reader))
                {
                    responseData = sr.ReadToEnd();
                }
            }

            var rtn = new AuthenticationRequest
            {
                Cookies = webResponse.Cookies,
                Responce = responseData
            };
            return rtn;
        }

    }


    public class AuthenticationRequest
    {
        public CookieCollection Cookies { get; set; }
        public string Responce { get; set; }
    }
}
