using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;
using Xamarin.Essentials;
using SQLite;

namespace SafetyJSA
{
    public partial class ElectrolineWorkValvoTo : ContentPage
    {
        public ElectrolineWorkValvoTo() : base()
        {
            Title = "Electroline Work ValvoTo";
            InitializeComponent();

            // Heightwork here opens ElectricalValvoTo, which sets no onward button in code.
            Heightwork.Clicked += (s,e) => Navigation.PushAsync(new ElectricalValvoTo());
        }
    }
}
