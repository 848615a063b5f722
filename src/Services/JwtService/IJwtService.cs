/*
 * Contract building a JWT string from customer, company and branding fields and two feature flags.
 */
namespace WeldeVik.Services.JwtService
{
    public interface IJwtService
    {
        string GetJwtToken(string customerId, string customerName, string companyId, string companyName, string logoPath, string customText, bool allowListViewDownload, bool hasPreflightDashboard);
    }
}
