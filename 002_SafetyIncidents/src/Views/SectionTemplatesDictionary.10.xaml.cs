using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    public partial class SectionTemplatesDictionary : ResourceDictionary
    {
        /// <summary>
        /// Turns a resource key into a binding, so a label's text comes from the translation helper
        /// rather than from the bound form, and can follow a change of language.
        /// </summary>
        private static BindingBase TranslateBinding(string key)
        {
            // ProvideValue is given a null service provider, so TranslateExtension must not need
            // one to build its binding.
            return ((IMarkupExtension<BindingBase>)new Helpers.TranslateExtension { Text = key }).ProvideValue(null);
        }

        private DataTemplate CreateSectionDataTemplate()
        {
            // The factory runs once for each realized item. Every call builds a fresh control
            // tree, so no control is shared between sections.
            return new DataTemplate(() =>
            {
                // Root of DataTemplate is a StackLayout control
                var rootLayout = new StackLayout();
                // A direct indexer lookup, so it throws if the application resources lack
                // PageHeaderLabelStyle when the template is realized.
                var titleLabel = new Label { Style = (Style)Application.Current.Resources["PageHeaderLabelStyle"] };
                titleLabel.SetBinding(Label.TextProperty, "Title");

                rootLayout.Children.Add(titleLabel);

                var mainLayout = new StackLayout();
                mainLayout.Margin = new Thickness(10, 0, 10, 0);
                mainLayout.Padding = new Thickness(0, 0, 0, 5);

                // Prepare label text
                var labelText = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor = Color.Black, FontAttributes = FontAttributes.Bold };
                labelText.SetBinding(Label.TextProperty, TranslateBinding("LblTextTreatmentGiven"));

                mainLayout.Children.Add(labelText);

                var chkboxList = new Sri.Xamarin.Controls.CheckboxList();
                // The checkbox list shows the items in Types, and SelectedTypes holds the ones
                // ticked.
                chkboxList.SetBinding(Sri.Xamarin.Controls.CheckboxList.ItemsSourceProperty, "Types");
                chkboxList.SetBinding(Sri.Xamarin.Controls.CheckboxList.SelectedItemsProperty, "SelectedTypes");
                mainLayout.Children.Add(chkboxList);

                var multiLineCtrl = new Sri.Xamarin.Controls.TextBox() { IsMultiline = true };
                // Two-way, so the typed treatment detail is written back to Details on the bound
                // form.
                multiLineCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "Details", mode: BindingMode.TwoWay);
                multiLineCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.HeaderTextProperty, TranslateBinding("LblTextTreatmentDetail"));
                // The treatment detail is capped at 5000 characters. Every other field in this
                // template allows 50 or fewer.
                multiLineCtrl.MaxLength = 5000;
                // Only this field follows IsDetailsShown. The label and checkbox list above it
                // always stay visible.
                multiLineCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.IsVisibleProperty, "IsDetailsShown");

                mainLayout.Children.Add(multiLineCtrl);

                {
                    // child info
                    var innerLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor = Color.Black, FontAttributes = FontAttributes.Bold };
                    innerLabel.SetBinding(Label.TextProperty, TranslateBinding("LblTextWhereTreatmentGiven"));
                    // The heading and every field below it bind to the same IsFacilityInfoShown
                    // flag, so the whole location block shows or hides as one.
                    innerLabel.SetBinding(Label.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(innerLabel);

                    // facility
                    var textCtrl = new Sri.Xamarin.Controls.TextBox();
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "Facility", mode: BindingMode.TwoWay);
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.HeaderTextProperty, TranslateBinding("LblFacility"));
                    textCtrl.HeaderDisplay = Sri.Xamarin.Models.Enums.HeaderDisplayOption.Persistent;
                    textCtrl.MaxLength = 50;
                    // Next moves the keyboard on through the location fields in the order they are
                    // added. Adding fields in a different order changes that sequence.
                    textCtrl.ReturnType = Xamarin.Forms.ReturnType.Next;
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(textCtrl);

                    // textCtrl is reused for each new TextBox. Each one is added before the
                    // variable is assigned again, so every field keeps its own bindings.
                    textCtrl = new Sri.Xamarin.Controls.TextBox();
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "Address", mode: BindingMode.TwoWay);
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.HeaderTextProperty, TranslateBinding("LblAddress"));
                    textCtrl.HeaderDisplay = Sri.Xamarin.Models.Enums.HeaderDisplayOption.Persistent;
                    textCtrl.MaxLength = 50;
                    textCtrl.ReturnType = Xamarin.Forms.ReturnType.Next;
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(textCtrl);

                    textCtrl = new Sri.Xamarin.Controls.TextBox();
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "City", mode: BindingMode.TwoWay);
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.HeaderTextProperty, TranslateBinding("TxtHeaderTextCity"));
                    textCtrl.HeaderDisplay = Sri.Xamarin.Models.Enums.HeaderDisplayOption.Persistent;
                    textCtrl.MaxLength = 50;
                    textCtrl.ReturnType = Xamarin.Forms.ReturnType.Next;
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(textCtrl);

                    var dropdown = new Sri.Xamarin.Controls.DropDownList();
                    dropdown.SetBinding(Sri.Xamarin.Controls.DropDownList.ItemsSourceProperty, "States");
                    // Two-way, so the state picked in the dropdown is written back to
                    // SelectedState.
                    dropdown.SetBinding(Sri.Xamarin.Controls.DropDownList.SelectedItemProperty, "SelectedState", mode: BindingMode.TwoWay);
                    dropdown.SetBinding(Sri.Xamarin.Controls.DropDownList.HeaderTextProperty, TranslateBinding("TxtHeaderTextState"));
                    dropdown.HeaderDisplay = Sri.Xamarin.Models.Enums.HeaderDisplayOption.Persistent;
                    dropdown.SetBinding(Sri.Xamarin.Controls.DropDownList.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(dropdown);

                    textCtrl = new Sri.Xamarin.Controls.TextBox();
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "Zip", mode: BindingMode.TwoWay);
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.HeaderTextProperty, TranslateBinding("TxtHeaderTextZipCode"));
                    textCtrl.HeaderDisplay = Sri.Xamarin.Models.Enums.HeaderDisplayOption.Persistent;
                    // Ten characters leaves room for a ZIP+4 code with its hyphen, for example
                    // 12345-6789.
                    textCtrl.MaxLength = 10;
                    textCtrl.ReturnType = Xamarin.Forms.ReturnType.Next;
                    // The numeric keyboard may not offer a hyphen on every platform, and MaxLength
                    // does not check the format of what is typed.
                    textCtrl.KeyboardLayout = Keyboard.Numeric;
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(textCtrl);

                    textCtrl = new Sri.Xamarin.Controls.TextBox();
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "NameOfProvider", mode: BindingMode.TwoWay);
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.HeaderTextProperty, TranslateBinding("LblNameOfProvider"));
                    textCtrl.MaxLength = 50;
                    // Done ends the Next chain, since this is the last field. Unlike the other
                    // text fields, its header display is left at the control's default.
                    textCtrl.ReturnType = Xamarin.Forms.ReturnType.Done;
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(textCtrl);
                }

                rootLayout.Children.Add(mainLayout);

                return rootLayout;
            });
        }
    }
}
