/*
 * Contract converting an RML text string into PDF bytes.
 */
namespace WeldeVik.Services.Rml2PdfService
{
    public interface IRml2PdfService
    {
        byte[] Rml2Pdf(string rmltext);
    }
}
