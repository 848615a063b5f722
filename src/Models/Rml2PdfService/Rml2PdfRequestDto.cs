namespace WeldeVik.Models.Rml2PdfService
{
    /// <summary>
    /// Body that Rml2PdfService posts to the RML-to-PDF server, which answers with the PDF bytes.
    /// </summary>
    public class Rml2PdfRequestDto
    {
        public string Rml { get; set; }
    }
}
