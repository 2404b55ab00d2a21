using Xamarin.Forms;

namespace PelvoLor.Helpers
{
    /// <summary>
    /// The colours of the current style; ViewLayoutExtension draws its divider in TabMessageColor.
    /// </summary>
    public class StyleLibrary
    {
        public static StyleLibrary CurrentStyle { get; set; } = new StyleLibrary();

        public Color TabMessageColor { get; set; } = Color.FromHex("#4a4a4a");
    }
}
