namespace SafetyJSA.Views.Edit
{
	using SafetyJSA.LocalizationResources;
	using Xamarin.Forms;

	public partial class TrainingContent : global::Xamarin.Forms.ContentView
	{
		private sealed partial class HazardsTemplate
		{
			internal sealed partial class HazardItemTemplate
			{
				/// <summary>
				/// Builds one hazard row: a tappable header grid followed by an indented frame
				/// listing its controls.
				/// </summary>
				internal object LoadDataTemplate()
				{
					var hazardLayout = new StackLayout();

					var itemGrid = new Grid
					{
						BackgroundColor = Color.LightGray,
						Padding = new Thickness(5.0)
					};

					var editTap = new TapGestureRecognizer();
					// The command lives on the page's view model, so the binding reads it through
					// root's BindingContext; the item's own context is the hazard, which has no
					// such command.
					editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TrainingViewModel.AddEditHazardsCommand", source: root));
					// Passes the tapped hazard itself, so the command knows which item to edit.
					editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
					itemGrid.GestureRecognizers.Add(editTap);

					itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
					itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
					itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
					itemGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
					itemGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

					var nameLabel = new Label();
					nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
					// Colour is derived from the hazard name, not from a separate colour property.
					nameLabel.SetBinding(Label.TextColorProperty, new Binding("Name", converter: GetConverter("HazardColorConv")));
					itemGrid.Children.Add(nameLabel);

					var notesLabel = new Label
					{
						FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold,Italic"),
						TextColor = Color.Black
					};
					Grid.SetRow(notesLabel, 1);
					// Notes span the name and risk columns but stop short of the arrow column.
					Grid.SetColumnSpan(notesLabel, 2);
					notesLabel.SetBinding(Label.TextProperty, new Binding("Notes", stringFormat: AppResources.LblFormatNotes));
					notesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotesVisible"));
					itemGrid.Children.Add(notesLabel);

					var riskFrame = new Frame
					{
						WidthRequest = 20.0,
						HeightRequest = 20.0,
						VerticalOptions = LayoutOptions.Center,
						Padding = new Thickness(2.0),
						Margin = new Thickness(0.0, 0.0, 10.0, 0.0),
						HasShadow = false
					};
					Grid.SetColumn(riskFrame, 1);
					// The risk badge and arrow span both rows so they stay vertically centred
					// beside the name and notes.
					Grid.SetRowSpan(riskFrame, 2);
					// Badge colour and text both come from RiskLetter, so they always agree.
					riskFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("RiskLetter", converter: GetConverter("RiskLetterColorConv")));
					riskFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRiskLevelVisible"));

					var riskLabel = new Label
					{
						FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold"),
						TextColor = Color.White,
						HorizontalOptions = LayoutOptions.Center,
						HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
						VerticalOptions = LayoutOptions.Center,
						VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
					};
					riskLabel.SetBinding(Label.TextProperty, new Binding("RiskLetter"));
					riskFrame.Content = riskLabel;
					itemGrid.Children.Add(riskFrame);

					var arrowImage = new Image
					{
						Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("ItemSelectArrow.png"),
						HeightRequest = 20.0,
						Opacity = 0.3
					};
					Grid.SetColumn(arrowImage, 2);
					Grid.SetRowSpan(arrowImage, 2);
					itemGrid.Children.Add(arrowImage);

					hazardLayout.Children.Add(itemGrid);

					var controlsFrame = new Frame
					{
						Padding = new Thickness(2.0),
						Margin = new Thickness(25.0, 0.0, 0.0, 0.0),
						HasShadow = false,
						BorderColor = Color.LightGray
					};

					var controlsLayout = new StackLayout
					{
						Margin = new Thickness(0.0, 0.0, 2.0, 0.0)
					};
					controlsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Controls"));

					var controlTemplate = new ControlItemTemplate();
					// The nested control template needs the same root so its own bindings and
					// converter lookups resolve against this page.
					controlTemplate.root = root;
					BindableLayout.SetItemTemplate(controlsLayout, new DataTemplate(controlTemplate.LoadDataTemplate));

					controlsFrame.Content = controlsLayout;
					hazardLayout.Children.Add(controlsFrame);

					return hazardLayout;
				}

				private IValueConverter GetConverter(string key)
				{
					// Page resources are checked before application resources, so a converter
					// defined on the page overrides an app-wide one with the same key.
					if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out var value))
					{
						return value as IValueConverter;
					}

					if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					{
						return appValue as IValueConverter;
					}

					// A missing key, or a resource that is not an IValueConverter, yields null and
					// the binding then passes the value through unconverted.
					return null;
				}
			}
		}
	}
}
