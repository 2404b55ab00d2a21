using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Sri.Xamarin.Controls;
using Sri.Xamarin.Models.Enums;

using SafetyIncidents.Helpers;

namespace SafetyIncidents.Views {
	public partial class SectionTemplatesDictionary : global::Xamarin.Forms.ResourceDictionary {

		private sealed partial class u {

			internal object LoadDataTemplate () {
				// Child order is the on-screen order: title, then the indented form body.
				var dataTemplate_6 = new StackLayout ();

				var label_1 = new Label ();
				label_1.SetBinding (Label.TextProperty, new Binding ("Title"));
				label_1.SetDynamicResource (VisualElement.StyleProperty, "PageHeaderLabelStyle");
				dataTemplate_6.Children.Add (label_1);

				// Horizontal margin 10 on each side indents the form body from the full-width
				// title; bottom padding 5 separates it from whatever follows.
				var stackLayout_2 = new StackLayout { Margin = new Thickness (10d, 0d, 10d, 0d), Padding = new Thickness (0d, 0d, 0d, 5d) };

				var checkboxList_1 = new CheckboxList ();
				checkboxList_1.SetBinding (CheckboxList.ItemsSourceProperty, new Binding ("Types"));
				checkboxList_1.SetBinding (PrimaryControlBase.HeaderTextProperty, new Binding ("IncidentTypeLabel"));
				stackLayout_2.Children.Add (checkboxList_1);

				var checkboxList_2 = new CheckboxList ();
				checkboxList_2.SetBinding (CheckboxList.ItemsSourceProperty, new Binding ("Causes"));
				checkboxList_2.SetBinding (PrimaryControlBase.HeaderTextProperty, TranslationBinding ("LblTextWhatCause"));
				// The causes list stays in the tree but is hidden unless IsIllnessCauseShown is
				// true, so its bindings stay live while hidden.
				checkboxList_2.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsIllnessCauseShown"));
				stackLayout_2.Children.Add (checkboxList_2);

				// Spacing 0 keeps the bold label flush against its text box.
				var stackLayout_3 = new StackLayout { Spacing = 0d };
				var label_2 = new Label {
					TextColor = Color.Black,
					FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
					FontAttributes = FontAttributes.Bold
				};
				label_2.SetBinding (Label.TextProperty, TranslationBinding ("LblTextBodyPartAffected"));
				stackLayout_3.Children.Add (label_2);
				var textBox_1 = new TextBox ();
				// TwoWay so typed text flows back to InjuryTypeDescription; the default mode for
				// this property may not write back.
				textBox_1.SetBinding (TextBox.TextProperty, new Binding ("InjuryTypeDescription", BindingMode.TwoWay));
				textBox_1.SetBinding (PrimaryControlBase.HeaderTextProperty, TranslationBinding ("LblTextDescInjuryType"));
				// The header is drawn inside the field's container, under the bold label above it,
				// so each field carries two separate texts.
				textBox_1.SetValue (PrimaryControlBase.HeaderDisplayProperty, HeaderDisplayOption.ContainerArea);
				textBox_1.SetValue (TextBox.IsMultilineProperty, true);
				// Both free-text fields are capped at 5000 characters.
				textBox_1.SetValue (TextBox.MaxLengthProperty, 5000);
				stackLayout_3.Children.Add (textBox_1);
				stackLayout_2.Children.Add (stackLayout_3);

				var stackLayout_4 = new StackLayout { Spacing = 0d };
				var label_3 = new Label {
					TextColor = Color.Black,
					FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
					FontAttributes = FontAttributes.Bold
				};
				label_3.SetBinding (Label.TextProperty, TranslationBinding ("LblTextDirectlyHarmedPerson"));
				stackLayout_4.Children.Add (label_3);
				var textBox_2 = new TextBox ();
				textBox_2.SetBinding (TextBox.TextProperty, new Binding ("WhatWasHarmed", BindingMode.TwoWay));
				textBox_2.SetBinding (PrimaryControlBase.HeaderTextProperty, TranslationBinding ("LblTextWhatWasHarmed"));
				textBox_2.SetValue (PrimaryControlBase.HeaderDisplayProperty, HeaderDisplayOption.ContainerArea);
				textBox_2.SetValue (TextBox.IsMultilineProperty, true);
				textBox_2.SetValue (TextBox.MaxLengthProperty, 5000);
				stackLayout_4.Children.Add (textBox_2);
				stackLayout_2.Children.Add (stackLayout_4);

				dataTemplate_6.Children.Add (stackLayout_2);
				return dataTemplate_6;
			}

			private static BindingBase TranslationBinding (string key) {
				// Goes through the IMarkupExtension<BindingBase> interface so the typed
				// ProvideValue is called; the returned binding is then applied like any other. A
				// null service provider is passed, so the extension must not need one.
				return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue (null);
			}
		}
	}
}
