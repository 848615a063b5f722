/*
 * Contract recording a customer's report use: template, IP, property ids and format.
 */
using System.Collections.Generic;

namespace WeldeVik.Services.UsageService
{
    public interface IUsageService
    {
        void LogUsage(int customerId, string reportTemplateId, string ip, List<string> propertyIDs, string reportFormat);
    }
}
