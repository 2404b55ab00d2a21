/*
 * Content view built from its XAML, plus a static shared instance created at type initialization.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection
{
    public partial class Header : ContentView
    {

        public static Header SharedInstance { get; } = new Header();

        public Header()
        {
            InitializeComponent();
        }

    }
}
