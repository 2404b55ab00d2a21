using Xamarin.Forms;

namespace SafetyIncidents.Controls
{
    /// <summary>
    /// The web view that shows the accident diagram page on tablets.
    /// </summary>
    public class AccidentDiagramWebView : WebView
    {
    }
}
