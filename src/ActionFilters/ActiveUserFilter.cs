/*
 * Wraps each MVC action in a Serilog log context that stamps every event written during it with
 * the caller's customer and company ids and names, taken from the user's claims, plus the machine
 * name and remote IP.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Filters;
using Serilog.Context;

namespace WeldeVik.ActionFilters
{
    public class ActiveUserFilter : IAsyncActionFilter
    {
        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            // These defaults survive when the identity is not a ClaimsIdentity, carries no claims,
            // or lacks a given claim, so a missing id logs as "0" and a missing name as empty.
            var customerId = "0";
            var customerName = "";
            var companyId = "0";
            var companyName = "";
            if (context.HttpContext.User.Identity is System.Security.Claims.ClaimsIdentity claimsIdentity && claimsIdentity.Claims.Any())
            {
                if (claimsIdentity.FindFirst("customerId") != null)
                    customerId = claimsIdentity.FindFirst("customerId").Value;
                if (claimsIdentity.FindFirst("customerName") != null)
                    customerName = claimsIdentity.FindFirst("customerName").Value;
                if (claimsIdentity.FindFirst("companyId") != null)
                    companyId = claimsIdentity.FindFirst("companyId").Value;
                if (claimsIdentity.FindFirst("companyName") != null)
                    companyName = claimsIdentity.FindFirst("companyName").Value;
            }

            // Each property is removed as its using block disposes, after next() has finished, so
            // the properties cover the action and every later filter.
            using (LogContext.PushProperty("CompanyId", companyId))
            using (LogContext.PushProperty("CompanyName", companyName))
            using (LogContext.PushProperty("CustomerId", customerId))
            using (LogContext.PushProperty("CustomerName", customerName))
            using (LogContext.PushProperty("MachineName", Environment.MachineName))
            using (LogContext.PushProperty("IpAddress", context.HttpContext.Connection.RemoteIpAddress))
            {
                await next();
            }
        }
    }
}
