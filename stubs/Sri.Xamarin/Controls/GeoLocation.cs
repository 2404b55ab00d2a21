// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a geotag field with a header; "Get location"
// asks the phone's Geolocation and sets Coordinates; the map is shown by its URL.
using Sri.Xamarin.Models;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class GeoLocation : PrimaryControlBase
    {
        public static readonly BindableProperty CoordinatesProperty = BindableProperty.Create(
            nameof(Coordinates), typeof(Location), typeof(GeoLocation), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((GeoLocation)b).ShowCoordinates());

        public static readonly BindableProperty MapUrlProperty = BindableProperty.Create(
            nameof(MapUrl), typeof(string), typeof(GeoLocation), null);

        private readonly Label _Coordinates = new Label();

        public GeoLocation()
        {
            var get = new Button { Text = "Get location" };
            get.Clicked += async (s, e) =>
            {
                var location = await global::Xamarin.Essentials.Geolocation.GetLocationAsync();
                if (location != null)
                    Coordinates = new Location { Latitude = location.Latitude, Longitude = location.Longitude };
            };
            var map = new Label();
            map.SetBinding(Label.TextProperty, new Binding(nameof(MapUrl), source: this));
            SetBody(_Coordinates);
            SetBody(map);
            SetBody(get);
            ShowCoordinates();
        }

        public Location Coordinates
        {
            get => (Location)GetValue(CoordinatesProperty);
            set => SetValue(CoordinatesProperty, value);
        }

        public string MapUrl
        {
            get => (string)GetValue(MapUrlProperty);
            set => SetValue(MapUrlProperty, value);
        }

        private void ShowCoordinates()
        {
            _Coordinates.Text = Coordinates == null ? "(no location)" : $"{Coordinates.Latitude}, {Coordinates.Longitude}";
        }
    }
}
