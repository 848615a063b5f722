/*
 * Rejects any action call whose remote IP is not exactly one of the comma-separated addresses in
 * the ApiSafeList setting, logging a warning and answering 401.
 */
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace WeldeVik.ActionFilters
{
    public class ClientIpCheckFilter : ActionFilterAttribute
    {
        private readonly ILogger _logger;
        private readonly string _safelist;

        public ClientIpCheckFilter(ILogger<ClientIpCheckFilter> logger, IConfiguration configuration)
        {
            _logger = logger;
            // Read once here, so later changes to the setting reach only filter instances built
            // afterwards.
            _safelist = configuration["ApiSafeList"];
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var remoteIp = context.HttpContext.Connection.RemoteIpAddress;
            var ip = _safelist.Split(',');
            // A dual-stack listener shows an IPv4 caller as an IPv4-mapped IPv6 address.
            var bytes = (remoteIp.IsIPv4MappedToIPv6 ? remoteIp.MapToIPv4() : remoteIp).GetAddressBytes();
            var badIp = true;
            foreach (var address in ip)
            {
                var testIp = IPAddress.Parse(address);
                if (testIp.GetAddressBytes().SequenceEqual(bytes))
                {
                    badIp = false;
                    break;
                }
            }

            if (badIp)
            {
                _logger.LogWarning($"Forbidden Request from Remote IP address: {remoteIp}");
                context.Result = new StatusCodeResult(StatusCodes.Status401Unauthorized);
                return;
            }

            base.OnActionExecuting(context);
        }
    }
}
