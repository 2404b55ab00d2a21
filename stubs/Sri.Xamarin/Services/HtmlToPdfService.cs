// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the phone's HTML printer. There is
// no web view here to lay the HTML out, so it writes a one-page PDF of the HTML's text.
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PdfSharpCore.Drawing;
using System.Collections.Generic;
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
                        double width = page.Width - 72, lineHeight = font.GetHeight(), y = 36;
                        // One page only: lines that do not fit are left out.
                        foreach (var line in Lines(graphics, font, TextOf(options.Html), width))
                        {
                            if (y + lineHeight > page.Height - 36)
                                break;
                            graphics.DrawString(line, font, XBrushes.Black, new XRect(36, y, width, lineHeight), XStringFormats.TopLeft);
                            y += lineHeight;
                        }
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

        /// <summary>
        /// The text's lines, each paragraph broken at spaces so that no line is wider than width.
        /// </summary>
        static IEnumerable<string> Lines(XGraphics graphics, XFont font, string text, double width)
        {
            foreach (var paragraph in text.Split('\n'))
            {
                var line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && graphics.MeasureString(candidate, font).Width > width)
                    {
                        yield return line;
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }
                yield return line;
            }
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
