// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the phone's HTML printer. There is
// no web view here to lay the HTML out, so it writes a one-page PDF of the HTML's text.
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PdfSharpCore.Drawing;
using PdfSharpCore.Drawing.Layout;
using PdfSharpCore.Pdf;
using Xamarin.Forms;

[assembly: Dependency(typeof(Sri.Xamarin.Services.HtmlToPdfService))]

namespace Sri.Xamarin.Services
{
    public class HtmlToPdfService : IHtmlToPdfService
    {
        public Task<HtmlToPdfResult> Convert(HtmlToPdfOptions options)
        {
            return Task.Run(() =>
            {
                try
                {
                    var document = new PdfDocument();
                    var page = document.AddPage();
                    using (var graphics = XGraphics.FromPdfPage(page))
                    {
                        var font = new XFont("DejaVu Sans", 9, XFontStyle.Regular);
                        var formatter = new XTextFormatter(graphics);
                        formatter.DrawString(TextOf(options.Html), font, XBrushes.Black,
                            new XRect(36, 36, page.Width - 72, page.Height - 72));
                    }
                    document.Save(options.PdfFilePath);
                    return HtmlToPdfResult.Success;
                }
                catch (Exception)
                {
                    return HtmlToPdfResult.Failure;
                }
            });
        }

        static string TextOf(string html)
        {
            var text = Regex.Replace(html ?? string.Empty, @"<(style|script)[^>]*>.*?</\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<br\s*/?>|</(p|div|tr|h[1-6]|li|table)>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</t[dh]>", " ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            text = WebUtility.HtmlDecode(text);
            text = Regex.Replace(text, @"[ \t\r]+", " ");
            return Regex.Replace(text, @"\s*\n\s*", "\n").Trim();
        }
    }
}
