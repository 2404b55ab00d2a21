/*
 * Loads the XAML layout, then sets the page title; no buttons are wired here.
 */
using Xamarin.Forms;

namespace SafetyJSA
{
    public partial class ElectricalValvoTo : ContentPage
    {
        public ElectricalValvoTo() : base()
        {
            InitializeComponent();
            Title = "Electrical ValvoTo";
        }
    }
}
