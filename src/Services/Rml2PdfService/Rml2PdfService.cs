/*
 * Wraps the RML text in a JSON body, posts it to the rml2PdfServer URL and returns the raw
 * response bytes.
 */
using System.Net.Http;
using System.Text;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using WeldeVik.Models.Rml2PdfService;

namespace WeldeVik.Services.Rml2PdfService
{
    /// <summary>
    /// Posts the RML document to the server the rml2PdfServer setting names and returns the PDF it answers.
    /// </summary>
    public class Rml2PdfService : IRml2PdfService
    {
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Each instance has one HttpClient, and because the service is a singleton that client is
        /// reused for every request.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();

        public Rml2PdfService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public byte[] Rml2Pdf(string rmltext)
        {
            var body = new StringContent(JsonConvert.SerializeObject(new Rml2PdfRequestDto { Rml = rmltext }), Encoding.UTF8, "application/json");
            // Result blocks the calling thread, and a network failure surfaces as an
            // AggregateException; a non-success status throws HttpRequestException on the next
            // line, before the body is read.
            var response = _httpClient.PostAsync(_configuration["rml2PdfServer"], body).Result;
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsByteArrayAsync().Result;
        }
    }
}
