// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the safety document library page; lists
// what its provider returns (PlaceholderText when nothing) and opens a tapped document's link.
using System.Collections.Generic;
using Sri.Xamarin.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sri.Xamarin.Pages
{
    public class SafetyDocsPage : ContentPage
    {
        private readonly ListView _Documents = new ListView();
        private readonly Label _Placeholder = new Label { HorizontalOptions = LayoutOptions.Center };
        private readonly Label _Message = new Label { HorizontalOptions = LayoutOptions.Center, TextColor = Color.Red, IsVisible = false };

        public SafetyDocsPage()
        {
            _Documents.ItemTapped += async (s, e) =>
            {
                if (e.Item is SafetyDocItem document && !string.IsNullOrWhiteSpace(document.Url))
                    await Launcher.OpenAsync(document.Url);
            };
            Content = new StackLayout { Children = { _Message, _Placeholder, _Documents } };
        }

        public ISafetyDocItemProvider SafetyDocProvider { get; set; }

        public View ShellTitleView
        {
            get => Shell.GetTitleView(this);
            set => Shell.SetTitleView(this, value);
        }

        public string PlaceholderText { get; set; }

        /// <summary>When set, Message is shown above the list (e.g. why the documents are limited).</summary>
        public bool ShowMessage { get; set; }

        public string Message { get; set; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            _Message.Text = Message;
            _Message.IsVisible = ShowMessage;
            List<SafetyDocItem> documents = null;
            try
            {
                documents = SafetyDocProvider == null ? null : await SafetyDocProvider.GetAll();
            }
            catch (System.Net.Http.HttpRequestException)
            {
            }
            _Documents.ItemsSource = documents ?? new List<SafetyDocItem>();
            _Placeholder.Text = PlaceholderText;
            _Placeholder.IsVisible = documents == null || documents.Count == 0;
        }
    }
}
