using SafetyIncidents.Helpers;
using Sri.Xamarin.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
	public partial class SectionTemplatesDictionary : ResourceDictionary
	{
		private static DataTemplate CreateAccidentConditionsTemplate()
		{
			// The factory runs once per realized section, so each section gets its own controls;
			// nothing here may be shared between instances.
			return new DataTemplate(() =>
			{
				var root = new StackLayout();

				var header = new Label();
				header.SetBinding(Label.TextProperty, "Title");
				header.SetDynamicResource(VisualElement.StyleProperty, "PageHeaderLabelStyle");
				root.Children.Add(header);

				var content = new StackLayout
				{
					Margin = new Thickness(10, 0, 10, 0),
					Padding = new Thickness(0, 0, 0, 5)
				};

				// Each list binds by name to the section's binding context, so a misspelled path
				// shows an empty list silently rather than failing.
				content.Children.Add(CreateDropDownList("OccurredInPlaces", "SelectedOccurredInPlace", "LblAccidentOccurredIn"));
				content.Children.Add(CreateDropDownList("WeatherConditions", "SelectedWeatherCondition", "LblWeatherConditions"));
				content.Children.Add(CreateDropDownList("RoadwayTypes", "SelectedRoadwayType", "LblRoadwayType"));
				content.Children.Add(CreateDropDownList("RoadSurfaces", "SelectedRoadSurface", "LblRoadSurface"));
				content.Children.Add(CreateDropDownList("RoadConditions", "SelectedRoadCondition", "LblRoadCondition"));
				content.Children.Add(CreateDropDownList("RoadCharacters", "SelectedRoadCharacter", "LblRoadCharacter"));
				content.Children.Add(CreateDropDownList("LightConditions", "SelectedLightCondition", "LblLightConditions"));
				content.Children.Add(CreateDropDownList("TrafficControls", "SelectedTrafficControl", "LblTrafficControl"));

				var otherConditions = new TextBox();
				otherConditions.SetBinding(TextBox.TextProperty, "OtherConditions", BindingMode.TwoWay);
				otherConditions.SetValue(TextBox.IsMultilineProperty, true);
				// Input beyond 5000 characters is cut off by the control.
				otherConditions.SetValue(TextBox.MaxLengthProperty, 5000);
				otherConditions.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblOtherConditionsOptional"));
				content.Children.Add(otherConditions);

				root.Children.Add(content);
				return root;
			});
		}

		private static DropDownList CreateDropDownList(string itemsSourcePath, string selectedItemPath, string headerTextKey)
		{
			var dropDownList = new DropDownList();
			dropDownList.SetBinding(DropDownList.ItemsSourceProperty, itemsSourcePath);
			// TwoWay is needed so a pick writes back to the model; the default would only display
			// it.
			dropDownList.SetBinding(DropDownList.SelectedItemProperty, selectedItemPath, BindingMode.TwoWay);
			dropDownList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate(headerTextKey));
			return dropDownList;
		}

		private static BindingBase Translate(string key)
		{
			var extension = new TranslateExtension { Text = key };
			// ProvideValue is called with a null service provider, so this works only while
			// TranslateExtension never reads the provider; the result is a binding, which keeps
			// header text able to follow translation changes.
			return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
		}
	}
}
