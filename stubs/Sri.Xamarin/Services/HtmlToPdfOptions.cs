// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): what to convert and where the PDF goes.
namespace Sri.Xamarin.Services
{
    public class HtmlToPdfOptions
    {
        public string Html { get; set; }
        public string PdfFilePath { get; set; }
    }
}
