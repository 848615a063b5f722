/*
 * Configures and starts the web host: settings come from the builder's configuration, logging goes
 * through Serilog, controllers get a global ActiveUserFilter and Newtonsoft JSON, and bearer
 * tokens are checked against the same issuer setting and signing key that JwtService uses to issue
 * them. Every application service is registered as a singleton, so one instance of each serves all
 * requests and shares the single memory cache. The middleware runs the error handler first, then
 * routing, CORS, authentication and authorization, before requests reach the mapped controllers.
 */
using Destructurama;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.IdentityModel.Tokens;
using Serilog;
using WeldeVik.ActionFilters;
using WeldeVik.Models.GoogleMapImage;
using WeldeVik.Services.CfIntegrationService;
using WeldeVik.Services.ChartDataTableExportService;
using WeldeVik.Services.ChartService;
using WeldeVik.Services.CustomerDefaultsService;
using WeldeVik.Services.DatabaseQueryService;
using WeldeVik.Services.DataDictionaryService;
using WeldeVik.Services.EmailService;
using WeldeVik.Services.JwtService;
using WeldeVik.Services.LiquidService;
using WeldeVik.Services.PlaceService;
using WeldeVik.Services.PlaceSuggestionService;
using WeldeVik.Services.ReportService;
using WeldeVik.Services.Rml2PdfService;
using WeldeVik.Services.ShapeService;
using WeldeVik.Services.UsageService;

namespace WeldeVik
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var configuration = builder.Configuration;
            // GoogleMapImage.Server is static and is set once here, before the host is built, so
            // every map image built later reads this single value.
            GoogleMapImage.Server = configuration["mapsServer"];

            // Levels and sinks are read from configuration, the console sink is added on top, and
            // UsingAttributes lets attributes on logged types decide how they are destructured.
            builder.Host.UseSerilog((context, loggerConfiguration) => loggerConfiguration
                .ReadFrom.Configuration(context.Configuration)
                .Enrich.FromLogContext()
                .Destructure.UsingAttributes()
                .WriteTo.Console());

            // ActiveUserFilter is added to every controller action, while ClientIpCheckFilter
            // below is only registered in the container and runs where it is asked for by type.
            builder.Services.AddControllersWithViews(options => options.Filters.Add(typeof(ActiveUserFilter)))
                .AddNewtonsoftJson();
            builder.Services.AddScoped<ClientIpCheckFilter>();
            builder.Services.AddCors(options => options.AddPolicy("CorsPolicy", policy => policy.AllowAnyOrigin().AllowAnyMethod().AllowAnyHeader()));
            builder.Services.AddMemoryCache();
            // Issuer and audience are both checked against jwt:issuer, and the signature against
            // the jwt:key bytes; JwtService.GetJwtToken writes that same setting into both fields
            // and signs with the same key, so changing either setting invalidates every token
            // already handed out.
            builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
                .AddJwtBearer(options => options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidIssuer = configuration["jwt:issuer"],
                    ValidAudience = configuration["jwt:issuer"],
                    IssuerSigningKey = JwtService.GetSigningKey(configuration)
                });

            builder.Services.AddSingleton<ICfIntegrationService, CfIntegrationService>();
            builder.Services.AddSingleton<IChartDataTableExportService, ChartDataTableExportService>();
            builder.Services.AddSingleton<IChartService, ChartService>();
            builder.Services.AddSingleton<IChartCacheService, ChartCacheService>();
            builder.Services.AddSingleton<ICustomerDefaultsService, CustomerDefaultsService>();
            builder.Services.AddSingleton<IDatabaseQueryService, DatabaseQueryService>();
            builder.Services.AddSingleton<IDataDictionaryService, DataDictionaryService>();
            builder.Services.AddSingleton<IEmailService, EmailService>();
            builder.Services.AddSingleton<IJwtService, JwtService>();
            builder.Services.AddSingleton<ILiquidService, LiquidService>();
            builder.Services.AddSingleton<IPlaceService, PlaceService>();
            builder.Services.AddSingleton<IPlaceSuggestionService, PlaceSuggestionService>();
            builder.Services.AddSingleton<IReportService, ReportService>();
            builder.Services.AddSingleton<IRml2PdfService, Rml2PdfService>();
            builder.Services.AddSingleton<IShapeService, ShapeService>();
            builder.Services.AddSingleton<IShapeCacheService, ShapeCacheService>();
            builder.Services.AddSingleton<IUsageService, UsageService>();

            var app = builder.Build();

            // Authentication must run before authorization so that the user is known when policies
            // are checked.
            app.UseExceptionHandler("/error");
            app.UseRouting();
            app.UseCors();
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();

            app.Run();
        }
    }
}
