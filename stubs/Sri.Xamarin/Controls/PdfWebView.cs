// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a web view showing the PDF file
// whose path or address is in Uri.
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class PdfWebView : WebView
    {
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(PdfWebView), null,
                propertyChanged: (b, o, n) => ((PdfWebView)b).Source =
                    string.IsNullOrWhiteSpace(n as string) ? null : new UrlWebViewSource { Url = (string)n });

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }
    }
}
