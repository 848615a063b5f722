/*
 * Contract building PDF and Excel report bytes from a ReportRequestDto, with EPPlus helpers for a
 * logo, header row styling and an about tab. GetReportSummary combines pool, filters, suggestion
 * detail, dictionary and configuration.
 */
using WeldeVik.Models;
using WeldeVik.Models.DataDictionary;
using WeldeVik.Models.Place;
using WeldeVik.Models.PlaceSuggestion;
using WeldeVik.Models.UserFilters;
using Microsoft.Extensions.Configuration;
using OfficeOpenXml;

namespace WeldeVik.Services.ReportService
{
    public interface IReportService
    {
        byte[] GetPdf(ReportRequestDto reportRequest, int customerId, string logoPath, string customText, int companyId, bool hasPreflightDashboard);
        byte[] GetXls(ReportRequestDto reportRequest, int companyId);
        /// <summary>
        /// These helpers take EPPlus objects by ref, so an implementation may replace the caller's
        /// reference.
        /// </summary>
        void AddDalberexLogo(ref ExcelWorksheet excelWorksheet);
        void StyleHeaderRow(ref ExcelWorksheet excelWorksheet, int rowIndex, int fromColumn, int toColumn);
        void AddAboutDalberexTab(ref ExcelPackage excelPackage);
        ReportSummaryDto GetReportSummary(PlacePoolDto placePool, UserFiltersDto userFilters, PlaceSuggestionDetailDto placeSuggestionDetail, DataDictionaryDto dataDictionary, IConfiguration configuration);
    }
}
