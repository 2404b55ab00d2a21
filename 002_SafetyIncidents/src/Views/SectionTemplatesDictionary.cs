namespace SafetyIncidents.Views {
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using Sri.Xamarin.Controls;
	using Sri.Xamarin.Models.Enums;
	using SafetyIncidents.Helpers;

    public partial class SectionTemplatesDictionary : global::Xamarin.Forms.ResourceDictionary {

        private sealed partial class VehicleSectionTemplate {

            /// <summary>
            /// Builds a fresh view tree on every call, so each templated item gets its own
            /// controls. Every Binding here resolves against whatever BindingContext the template
            /// is later given, not against this class.
            /// </summary>
            internal object LoadDataTemplate() {
                StackLayout Root = new StackLayout();

                Label PageHeaderLabel = new Label();
                // Title is bound rather than translated, so the heading comes from the bound item.
                PageHeaderLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                PageHeaderLabel.Style = (Style)FindResource("PageHeaderLabelStyle");
                Root.Children.Add(PageHeaderLabel);

                StackLayout PageHeaderSection = new StackLayout();
                PageHeaderSection.SetValue(View.MarginProperty, new Thickness(10, 0, 10, 0));
                PageHeaderSection.SetValue(Layout.PaddingProperty, new Thickness(0, 0, 0, 5));

                DropDownList VehicleTypeList = new DropDownList();
                VehicleTypeList.SetBinding(DropDownList.ItemsSourceProperty, new Binding("VehicleTypes"));
                VehicleTypeList.SetBinding(DropDownList.SelectedItemProperty, new Binding("SelectedVehicleType", BindingMode.TwoWay));
                VehicleTypeList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblYourVehicleType"));
                PageHeaderSection.Children.Add(VehicleTypeList);

                DropDownList VehicleDirectionList = new DropDownList();
                VehicleDirectionList.SetBinding(DropDownList.ItemsSourceProperty, new Binding("Directions"));
                VehicleDirectionList.SetBinding(DropDownList.SelectedItemProperty, new Binding("SelectedDirection", BindingMode.TwoWay));
                VehicleDirectionList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblYouWereHeaded"));
                PageHeaderSection.Children.Add(VehicleDirectionList);

                DropDownList VehicleIntentionsList = new DropDownList();
                VehicleIntentionsList.SetBinding(DropDownList.ItemsSourceProperty, new Binding("Intentions"));
                VehicleIntentionsList.SetBinding(DropDownList.SelectedItemProperty, new Binding("SelectedIntention", BindingMode.TwoWay));
                VehicleIntentionsList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblYouIntendedTo"));
                PageHeaderSection.Children.Add(VehicleIntentionsList);

                TextBox VehicleSpeedEntry = new TextBox();
                VehicleSpeedEntry.SetBinding(TextBox.TextProperty, new Binding("Speed", BindingMode.TwoWay));
                VehicleSpeedEntry.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblVehicleSpeed"));
                // The numeric keyboard only guides input, so Speed still receives text. A maximum
                // of four characters allows values up to 9999, or fewer digits when a separator is
                // typed.
                VehicleSpeedEntry.SetValue(TextBox.KeyboardLayoutProperty, Keyboard.Numeric);
                VehicleSpeedEntry.SetValue(TextBox.MaxLengthProperty, 4);
                PageHeaderSection.Children.Add(VehicleSpeedEntry);

                DropDownList VehicleDamageList = new DropDownList();
                VehicleDamageList.SetBinding(DropDownList.ItemsSourceProperty, new Binding("VehicleDamages"));
                VehicleDamageList.SetBinding(DropDownList.SelectedItemProperty, new Binding("SelectedVehicleDamage", BindingMode.TwoWay));
                VehicleDamageList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblDamageYourVehicle"));
                PageHeaderSection.Children.Add(VehicleDamageList);

                TextBox VehicleDamageDescription = new TextBox();
                VehicleDamageDescription.SetBinding(TextBox.TextProperty, new Binding("DamageDescription", BindingMode.TwoWay));
                VehicleDamageDescription.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblDescVehicleDamage"));
                // The free-text damage description accepts up to 8000 characters.
                VehicleDamageDescription.SetValue(TextBox.MaxLengthProperty, 8000);
                PageHeaderSection.Children.Add(VehicleDamageDescription);

                DropDownList VehicleEstimatedDamageList = new DropDownList();
                VehicleEstimatedDamageList.SetBinding(DropDownList.ItemsSourceProperty, new Binding("DamageEstimates"));
                VehicleEstimatedDamageList.SetBinding(DropDownList.SelectedItemProperty, new Binding("SelectedDamageEstimate", BindingMode.TwoWay));
                VehicleEstimatedDamageList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblDamageEstimate"));
                PageHeaderSection.Children.Add(VehicleEstimatedDamageList);

                Label EmptyTemplateMessage = new Label();
                EmptyTemplateMessage.SetBinding(Label.TextProperty, Translate("LblDamageAddingPhoto"));
                EmptyTemplateMessage.SetValue(Label.TextColorProperty, Color.Black);
                EmptyTemplateMessage.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Small, typeof(Label)));
                PageHeaderSection.Children.Add(EmptyTemplateMessage);

                // Order of children is the on-screen order. The vehicle fields come first, then
                // the photo heading, then the picker.
                Root.Children.Add(PageHeaderSection);

                Label FooterText = new Label();
                FooterText.SetBinding(Label.TextProperty, Translate("LblYourVehiclePhotos"));
                FooterText.Style = (Style)FindResource("PageHeaderLabelStyle");
                // Color is a value type, so unlike the Style casts this cast throws if "Primary"
                // is not found in the application resources.
                FooterText.BackgroundColor = (Color)FindResource("Primary");
                Root.Children.Add(FooterText);

                StackLayout FooterSection = new StackLayout();
                FooterSection.SetValue(View.MarginProperty, new Thickness(10, 0, 10, 0));
                FooterSection.SetValue(Layout.PaddingProperty, new Thickness(0, 0, 0, 5));

                PhotoPicker SectionPhotoPicker = new PhotoPicker();
                // Camera shots are kept only in the bound Photos collection and are not copied to
                // the device gallery.
                SectionPhotoPicker.SetValue(PhotoPicker.SaveCameraImagesToGalleryProperty, false);
                SectionPhotoPicker.SetValue(PhotoPicker.UseMultiplePhotosProperty, true);
                // This is TwoWay so photos the picker adds or removes are written back to the view
                // model's Photos.
                SectionPhotoPicker.SetBinding(PhotoPicker.ImagesBytesProperty, new Binding("Photos", BindingMode.TwoWay));
                SectionPhotoPicker.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblVehiclePhotos"));
                // The header text is still set but hidden, because the FooterText label above
                // already titles this section.
                SectionPhotoPicker.SetValue(PrimaryControlBase.HeaderDisplayProperty, HeaderDisplayOption.Hidden);
                // The view model supplies the delete confirmation, so the picker asks through it
                // before removing a photo.
                SectionPhotoPicker.SetBinding(PhotoPicker.ConfirmDeletePhotoFuncProperty, new Binding("ConfirmPhotoDeleteFunc"));
                // This caps the picker at fifty photos.
                SectionPhotoPicker.SetValue(PhotoPicker.MaxImageCountProperty, 50);
                SectionPhotoPicker.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                SectionPhotoPicker.SetValue(PhotoPicker.JustifyButtonsProperty, FlexJustify.Center);
                SectionPhotoPicker.SetValue(PhotoPicker.ShowDescriptionInEditorProperty, true);
                // Each photo description is limited to 500 characters.
                SectionPhotoPicker.SetValue(PhotoPicker.DescriptionMaxLengthProperty, 500);
                // These two bindings work as a pair. CurrentPhotoIndex selects the photo, and
                // CurrentPhotoDescription carries that photo's description between the editor and
                // the view model.
                SectionPhotoPicker.SetBinding(PhotoPicker.DescriptionFromEditorProperty, new Binding("CurrentPhotoDescription", BindingMode.TwoWay));
                SectionPhotoPicker.SetBinding(PhotoPicker.SelectedPhotoIndexProperty, new Binding("CurrentPhotoIndex", BindingMode.TwoWay));
                FooterSection.Children.Add(SectionPhotoPicker);

                Root.Children.Add(FooterSection);
                return Root;
            }

            private static BindingBase Translate(string text) {
                TranslateExtension extension = new TranslateExtension { Text = text };
                // No service provider is passed, so this only works while the extension's
                // ProvideValue can run without one. Header texts are bindings rather than plain
                // strings, so they follow the extension's value instead of being fixed when built.
                return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
            }

            private static object FindResource(string key) {
                object value;
                // Returns null when there is no running Application or the key is missing from its
                // resources. A null cast to Style just leaves the default style.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }
        }
    }
}
