/*
 * Issues HMAC-SHA256 signed tokens that hold the customer and company claims. Issuer and audience
 * are both taken from jwt:issuer, and the key is built by the static GetSigningKey, which Program
 * also uses to validate incoming tokens, so issuing and checking stay in step.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace WeldeVik.Services.JwtService
{
    /// <summary>
    /// Issues the signed token the page's script sends back as a bearer token. The flags are written in lower
    /// case ("true", "false"), as PlaceController compares them.
    /// </summary>
    public class JwtService : IJwtService
    {
        private readonly IConfiguration _configuration;

        public JwtService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public static SymmetricSecurityKey GetSigningKey(IConfiguration configuration)
        {
            // The key is the UTF-8 bytes of jwt:key; changing the setting makes every token issued
            // before the change fail validation.
            return new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration["jwt:key"]));
        }

        public string GetJwtToken(string customerId, string customerName, string companyId, string companyName, string logoPath, string customText, bool allowListViewDownload, bool hasPreflightDashboard)
        {
            // Claim rejects a null value with ArgumentNullException, so every string argument must
            // be non-null; an empty string is accepted.
            var claims = new List<Claim>
            {
                new Claim("customerId", customerId),
                new Claim("customerName", customerName),
                new Claim("companyId", companyId),
                new Claim("companyName", companyName),
                new Claim("logoPath", logoPath),
                new Claim("customText", customText),
                new Claim("allowListViewDownload", allowListViewDownload.ToString().ToLower()),
                new Claim("hasPreflightDashboard", hasPreflightDashboard.ToString().ToLower())
            };

            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims),
                Issuer = _configuration["jwt:issuer"],
                Audience = _configuration["jwt:issuer"],
                Expires = DateTime.UtcNow.AddMinutes(Convert.ToDouble(_configuration["jwt:lifetimeMinutes"])),
                SigningCredentials = new SigningCredentials(GetSigningKey(_configuration), SecurityAlgorithms.HmacSha256)
            };
            return new JsonWebTokenHandler().CreateToken(tokenDescriptor);
        }
    }
}
