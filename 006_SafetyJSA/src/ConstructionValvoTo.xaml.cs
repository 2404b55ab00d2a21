/*
 * Titles the page, loads its XAML, then makes the Excavation_trench button open a new
 * ExcavationValvoTo.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;
using Xamarin.Essentials;
using SQLite;

namespace SafetyJSA
{
    public partial class ConstructionValvoTo : ContentPage
    {
        public ConstructionValvoTo() : base()
        {
            Title = "Construction ValvoTo";
            InitializeComponent();
            
            // Each tap pushes another instance rather than reusing one.
            Excavation_trench.Clicked += (s,e) => Navigation.PushAsync(new ExcavationValvoTo());
        }
    }
}
