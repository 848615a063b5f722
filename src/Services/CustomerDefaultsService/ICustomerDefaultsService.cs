/*
 * Contract storing and reading back, per customer id, a list of visible id strings.
 */
using System.Collections.Generic;

namespace WeldeVik.Services.CustomerDefaultsService
{
    public interface ICustomerDefaultsService
    {
        void SetCustomerDefaults(int customerId, List<string> visibleIds);
        List<string> GetCustomerDefaults(int customerId);
    }
}
