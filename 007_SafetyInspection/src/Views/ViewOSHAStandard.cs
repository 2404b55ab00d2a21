using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyInspection.Views
{
    /// <summary>
    /// The regulation behind a checklist item (route ViewOshaStandard): the item detail page sets
    /// Header, Standard and OSHAURL before it navigates here; the link opens the standard's text.
    /// </summary>
    public class ViewOSHAStandard : ContentPage
    {
        public static string Header;
        public static string OSHAURL;
        public static string Standard;

        private readonly Label _Header = new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.Black, HorizontalOptions = LayoutOptions.Center };
        private readonly Label _Standard = new Label { TextColor = Color.Black };
        private readonly Label _Link = new Label { TextColor = Color.Blue, TextDecorations = TextDecorations.Underline };

        public ViewOSHAStandard()
        {
            _Link.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (!string.IsNullOrWhiteSpace(OSHAURL))
                        await Launcher.OpenAsync(new Uri(OSHAURL));
                })
            });
            Content = new ScrollView { Content = new StackLayout { Padding = 10, Children = { _Header, _Standard, _Link } } };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _Header.Text = Header;
            _Standard.Text = Standard;
            _Link.Text = OSHAURL;
        }
    }
}
