using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyIncidents.Helpers;

namespace SafetyIncidents.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[XamlFilePath("Views/SectionTemplatesDictionary.xaml")]
	public partial class SectionTemplatesDictionary : ResourceDictionary {
		private sealed partial class t {
			internal object LoadDataTemplate() {
				// Layout order is header, status, type, the three text boxes, then the custom
				// fields; children are added in that order.
				var view = new StackLayout { Spacing = 5d };

				var titleLabel = new Label();
				titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
				titleLabel.Style = (Style)FindResource("PageHeaderLabelStyle");
				view.Children.Add(titleLabel);

				var inner = new StackLayout {
					Margin = new Thickness(10d, 0d, 10d, 0d),
					Padding = new Thickness(0d, 0d, 0d, 5d)
				};

				var statusList = new global::Sri.Xamarin.Controls.DropDownList();
				statusList.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, Translate("LblTextStatus"));
				statusList.SetBinding(global::Sri.Xamarin.Controls.DropDownList.ItemsSourceProperty, new Binding("Statuses"));
				statusList.SetBinding(global::Sri.Xamarin.Controls.DropDownList.SelectedItemProperty, new Binding("SelectedStatus", BindingMode.TwoWay));
				statusList.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreGLFieldsShown"));
				inner.Children.Add(statusList);

				var typeList = new global::Sri.Xamarin.Controls.CheckboxList();
				typeList.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, Translate("LblType"));
				typeList.SetBinding(global::Sri.Xamarin.Controls.CheckboxList.ItemsSourceProperty, new Binding("Types"));
				typeList.SetBinding(global::Sri.Xamarin.Controls.CheckboxList.SelectedItemsProperty, new Binding("SelectedTypes", BindingMode.TwoWay));
				typeList.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreGLFieldsShown"));
				inner.Children.Add(typeList);

				var whatLedUpBox = new global::Sri.Xamarin.Controls.TextBox();
				whatLedUpBox.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, Translate("LblWhatLedUp"));
				whatLedUpBox.SetValue(global::Sri.Xamarin.Controls.TextBox.MaxLengthProperty, 5000);
				whatLedUpBox.SetValue(global::Sri.Xamarin.Controls.TextBox.IsMultilineProperty, true);
				whatLedUpBox.SetBinding(global::Sri.Xamarin.Controls.TextBox.TextProperty, new Binding("WhatLedUpTo", BindingMode.TwoWay));
				// This box uses the inverted flag, so it shows exactly when status, type and
				// damage are hidden, and the reverse.
				whatLedUpBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreGLFieldsShown", converter: (IValueConverter)FindResource("InvertBoolConverter")));
				inner.Children.Add(whatLedUpBox);

				var descriptionBox = new global::Sri.Xamarin.Controls.TextBox();
				descriptionBox.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, Translate("LblDescWhatHappened"));
				descriptionBox.SetValue(global::Sri.Xamarin.Controls.TextBox.MaxLengthProperty, 5000);
				descriptionBox.SetValue(global::Sri.Xamarin.Controls.TextBox.IsMultilineProperty, true);
				descriptionBox.SetBinding(global::Sri.Xamarin.Controls.TextBox.TextProperty, new Binding("Description", BindingMode.TwoWay));
				inner.Children.Add(descriptionBox);

				var damageBox = new global::Sri.Xamarin.Controls.TextBox();
				damageBox.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, Translate("LblDescExtentOfDamage"));
				damageBox.SetValue(global::Sri.Xamarin.Controls.TextBox.IsMultilineProperty, true);
				// The extent-of-damage box allows 8000 characters, against 5000 for the other two
				// text boxes.
				damageBox.SetValue(global::Sri.Xamarin.Controls.TextBox.MaxLengthProperty, 8000);
				damageBox.SetBinding(global::Sri.Xamarin.Controls.TextBox.TextProperty, new Binding("GLExtentOfDamage", BindingMode.TwoWay));
				damageBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreGLFieldsShown"));
				inner.Children.Add(damageBox);

				// Custom fields 1 to 20 bind to UDF1Label/UDF1Value through UDF20Label/UDF20Value;
				// changing the upper bound needs matching view-model properties or those bindings
				// find no path.
				for (int i = 1; i <= 20; i++) {
					inner.Children.Add(CreateUserFieldBox(i));
				}

				view.Children.Add(inner);
				return view;
			}

			private global::Sri.Xamarin.Controls.TextBox CreateUserFieldBox(int number) {
				string labelPath = "UDF" + number + "Label";
				var box = new global::Sri.Xamarin.Controls.TextBox();
				box.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, new Binding(labelPath));
				// Custom field values are capped at 50 characters.
				box.SetValue(global::Sri.Xamarin.Controls.TextBox.MaxLengthProperty, 50);
				box.SetBinding(global::Sri.Xamarin.Controls.TextBox.TextProperty, new Binding("UDF" + number + "Value", BindingMode.TwoWay));
				// Visibility is driven by the label, not the value, so a field with text but no
				// label stays hidden.
				box.SetBinding(VisualElement.IsVisibleProperty, new Binding(labelPath, converter: (IValueConverter)FindResource("HideIfEmptyConverter")));
				// Done as the return key, since each custom field is a single-line entry.
				box.SetValue(global::Sri.Xamarin.Controls.TextBox.ReturnTypeProperty, ReturnType.Done);
				return box;
			}

			/// <summary>
			/// Builds the header binding from a translation key in code, passing no service
			/// provider to ProvideValue.
			/// </summary>
			private static BindingBase Translate(string key) {
				var extension = new TranslateExtension { Text = key };
				return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
			}

			/// <summary>
			/// Searches parentValues in order, first match wins, then the application's resources;
			/// returns null when nothing matches, so the style and converter casts receive null
			/// rather than throwing.
			/// </summary>
			private object FindResource(string key) {
				if (parentValues != null) {
					foreach (object parent in parentValues) {
						object value;
						// A parent can be a ResourceDictionary itself or an element carrying one;
						// both are checked for each parent before moving to the next.
						if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out value))
							return value;
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
							return value;
					}
				}
				object appValue;
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out appValue))
					return appValue;
				return null;
			}
		}
	}
}
