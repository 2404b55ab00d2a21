using System;

using Sri.Xamarin.Controls;
using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public partial class HomePage : ContentPage
    {
        DataTemplate LoadDataTemplate()
        {
            // The factory runs once per cell the list creates, so every row gets its own cell,
            // grid and labels rather than sharing controls.
            return new DataTemplate(() =>
            {
                AlternateRowColorViewCell OpenCell = new AlternateRowColorViewCell
                {
                    EvenColor = Color.White,
                    UnevenColor = Color.LightGray
                };

                Grid cm = new Grid { Padding = 5, VerticalOptions = LayoutOptions.CenterAndExpand };

                // The grid paints over the cell, so its background is bound to the cell's
                // BackgroundColor; this lets the row colour show through the content.
                cm.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor", source: OpenCell));

                // A 9:1 star split gives the text block 90% of the row width and the status icon
                // 10%.
                cm.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("9*") });
                cm.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1*") });

                Grid expirationInfo = new Grid();

                cm.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                expirationInfo.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                
                expirationInfo.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                // The 18:2:70 split of 90 gives the due date 20%, the dash about 2% and the job
                // name about 78% of the text block width.
                expirationInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("18*") });

                expirationInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("2*") });

                expirationInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("70*") });

                Label due = new Label { LineBreakMode = LineBreakMode.NoWrap, FontSize = 12 };

                Grid.SetRow(due, 0);

                Grid.SetColumn(due, 0);

                due.SetBinding(Label.TextProperty, new Binding("DueDate"));

                due.SetBinding(Label.TextColorProperty, new Binding("DueDateColor"));

                // The font size and no-wrap setting are assigned again after the shared style, so
                // the row keeps 12-point text on one line whatever the style sets.
                due.Style = (Style)Application.Current.Resources["ListViewRowLabelStyle"];

                due.FontSize = Convert.ToDouble("12");

                due.LineBreakMode = LineBreakMode.NoWrap;

                expirationInfo.Children.Add(due);

                Label colon = new Label { LineBreakMode = LineBreakMode.NoWrap, FontSize = 12, Text = "-" };

                Grid.SetRow(colon, 0);

                Grid.SetColumn(colon, 1);

                colon.Style = (Style)Application.Current.Resources["ListViewRowLabelStyle"];

                colon.FontSize = Convert.ToDouble("12");

                colon.LineBreakMode = LineBreakMode.NoWrap;

                expirationInfo.Children.Add(colon);

                Label jobName = new Label { LineBreakMode = LineBreakMode.NoWrap, FontSize = 12 };

                Grid.SetRow(jobName, 0);

                Grid.SetColumn(jobName, 2);

                // Binding paths are case-sensitive and must match the item's property names
                // exactly, including lower-case "jobname" and "comp".
                jobName.SetBinding(Label.TextProperty, new Binding("jobname"));

                jobName.Style = (Style)Application.Current.Resources["ListViewRowLabelStyle"];

                jobName.FontSize = Convert.ToDouble("12");

                jobName.LineBreakMode = LineBreakMode.NoWrap;

                expirationInfo.Children.Add(jobName);

                Label comp = new Label { FontSize = 12 };

                Grid.SetRow(comp, 1);

                // Spanning all three columns lets the company name use the full width under the
                // date and job name.
                Grid.SetColumnSpan(comp, 3);

                comp.SetBinding(Label.TextProperty, new Binding("comp"));

                comp.Style = (Style)Application.Current.Resources["ListViewRowLabelStyle"];

                comp.FontSize = Convert.ToDouble("12");

                expirationInfo.Children.Add(comp);

                Label planNameLabel = new Label { FontSize = 12 };

                Grid.SetRow(planNameLabel, 2);

                Grid.SetColumnSpan(planNameLabel, 3);

                planNameLabel.SetBinding(Label.TextProperty, new Binding("planNameValMsg"));

                planNameLabel.Style = (Style)Application.Current.Resources["ListViewRowLabelStyle"];

                planNameLabel.FontSize = Convert.ToDouble("12");

                planNameLabel.TextColor = Color.Red;

                // The warning line appears only when the item's IsSitePlan is true; for other jobs
                // it is hidden.
                planNameLabel.SetBinding(Label.IsVisibleProperty, new Binding("IsSitePlan"));

                expirationInfo.Children.Add(planNameLabel);

                // With no column set, the text block sits in column 0, beside the icon.
                cm.Children.Add(expirationInfo);

                Image img = new Image();

                img.SetBinding(Image.SourceProperty, new Binding("StatusImage"));

                Grid.SetColumn(img, 1);

                // A fixed 24x24 size keeps every row's icon the same size whatever image the
                // source supplies.
                img.WidthRequest = 24;

                img.HeightRequest = 24;

                cm.Children.Add(img);

                OpenCell.View = cm;

                return OpenCell;
            });
        }
    }
}
