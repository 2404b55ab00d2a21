/*
 * Builds the launcher's page header on each call: a dark horizontal bar holding a three-column
 * grid with the localized title centred, followed by a small logo image. The work is synchronous,
 * so the task is already complete when it is returned. Every call makes new controls, so one
 * header view is never shared between pages.
 */
using System.Threading.Tasks;
using BrilaRio.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrilaRio.Services.EHS
{
    public class Variables : IVariables
    {
        /// <summary>
        /// The gray title bar the modules' pages show too: the launcher's title in the middle and
        /// the logo after it.
        /// </summary>
        public Task<View> GetHeaderAsync()
        {
            StackLayout headerStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                BackgroundColor = Color.FromHex("#4a4a4a")
            };

            // The title sits in the Auto middle column between two equal Star columns, which keeps
            // it centred in the grid. The right padding, 60 on iOS and 65 elsewhere, shrinks the
            // area the three columns share before the logo.
            var padBar = new Grid { Padding = DeviceInfo.Platform == DevicePlatform.iOS ? new Thickness(0, 0, 60, 0) : new Thickness(0, 0, 65, 0) };
            padBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            padBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            padBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            padBar.Children.Add(new Label
            {
                Text = AppResources.MenuUnifiedSafetyMain,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center
            }, 1, 0);
            headerStackLayout.Children.Add(padBar);

            headerStackLayout.Children.Add(new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 18,
                Source = "safety_reports_logo.png"
            });

            return Task.FromResult<View>(headerStackLayout);
        }
    }
}
