/*
 * Contract for fetching a page's HTML and authenticating against a URL, each call taking the
 * incoming request's cookies.
 */
using Microsoft.AspNetCore.Http;

namespace WeldeVik.Services.CfIntegrationService
{
    public interface ICfIntegrationService
    {
        string GetHtmlStringFromUrl(string url, IRequestCookieCollection cookies);

        AuthenticationRequest Authenticate(string url, IRequestCookieCollection requestCookies);
    }
}
