using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;
using Xamarin.Essentials;
using SQLite;

namespace SafetyJSA
{
    public partial class ExcavationGeneralValvoTo : ContentPage
    {
        public ExcavationGeneralValvoTo() : base()
        {
            Title = "Excavation General ValvoTo";
            InitializeComponent();
            // Same target as the ConstructionValvoTo button; each tap pushes a new instance.
            Excavation_trench.Clicked += (s,e) => Navigation.PushAsync(new ExcavationValvoTo());
        }
    }
}
