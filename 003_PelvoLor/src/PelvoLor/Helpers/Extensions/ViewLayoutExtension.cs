/*
 * Builds a thin horizontal divider for layouts: a transparent, 5-unit-high stack holding one line
 * drawn in the current style's tab message colour.
 */
using PelvoLor.Models;
using PelvoLor.ViewModels;
using PelvoLor.Views;
using Sri.Xamarin.Common;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace PelvoLor.Helpers.Extensions
{
    public static class ViewLayoutExtension
    {
        /// <summary>
        /// Each get builds new views, so every caller receives its own divider that can be added to
        /// a different parent.
        /// </summary>
        public static StackLayout DividerView
        {
            get
            {
                var layout = new StackLayout()
                {
                    HeightRequest = 5,
                    Padding = new Thickness(4, 5, 5, 10),
                    BackgroundColor = Color.Transparent
                };

                // With Y left at 0 at both ends the line stays horizontal, and an X2 of 1000 lets
                // it span layouts up to that width.
                var seperator = new Line()
                {
                    StrokeThickness = 1,
                    X1 = 0,
                    X2 = 1000,
                    Stroke = StyleLibrary.CurrentStyle.TabMessageColor
                };

                layout.Children.Add(seperator);

                return layout;
            }
        }
    }
}
