namespace SafetyIncidents.Views {
    using System.Reflection;
    using Xamarin.Forms;
    
    
    public partial class SectionTemplatesDictionary : global::Xamarin.Forms.ResourceDictionary {
        
        private sealed partial class aa {
            
            /// <summary>
            /// Builds one instance of the property-damage section: a bound title, a padded block
            /// with a multi-line description box and a hint, then a photos header and a padded
            /// block holding the photo picker. Each call returns a new StackLayout tree, so every
            /// use of the template gets its own controls and bindings.
            /// </summary>
            internal object LoadDataTemplate() {
                void RegisterSourceInfo(object target, int line, int column) {
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(target, new global::System.Uri("Views/SectionTemplatesDictionary.xaml;assembly=SafetyIncidents", global::System.UriKind.RelativeOrAbsolute), line, column);
                }

                var __visual = new global::Xamarin.Forms.StackLayout();
                RegisterSourceInfo(__visual, 372, 10);
                // A fresh name scope per instance keeps x:Name lookups from colliding when the
                // template is used several times on one page.
                global::Xamarin.Forms.Internals.NameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(__visual, nameScope);

                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider CreateServiceProvider(object[] elements, global::Xamarin.Forms.BindableProperty property, int line, int column) {
                    // Builds the value array for markup extensions from the given elements,
                    // nearest element first, then parentValues, so a resource lookup searches from
                    // the element outward through its parents. Example: with two elements and
                    // three parent values, the array has five entries. The two elements fill
                    // indices 0 and 1, and the parent values fill 2 to 4.
                    object[] values = new object[elements.Length + parentValues.Length];
                    global::System.Array.Copy(elements, 0, values, 0, elements.Length);
                    global::System.Array.Copy(parentValues, 0, values, elements.Length, parentValues.Length);
                    var valueTarget = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(values, property, nameScope);
                    var serviceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                    serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), valueTarget);
                    serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), valueTarget);
                    var namespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                    // These prefixes must match the namespaces declared in the XAML file. A type
                    // name written with the prefix "ctrls" or "conv" is resolved in the
                    // Sri.Xamarin assembly, and the other prefixes are resolved in this assembly.
                    namespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
                    namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                    namespaceResolver.Add("ctrls", "clr-namespace:Sri.Xamarin.Controls;assembly=Sri.Xamarin");
                    namespaceResolver.Add("conv", "clr-namespace:Sri.Xamarin.Converters;assembly=Sri.Xamarin");
                    namespaceResolver.Add("ictrls", "clr-namespace:SafetyIncidents.Controls");
                    namespaceResolver.Add("helpers", "clr-namespace:SafetyIncidents.Helpers");
                    serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(namespaceResolver, typeof(SectionTemplatesDictionary).GetTypeInfo().Assembly));
                    serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(line, column)));
                    return serviceProvider;
                }

                global::Xamarin.Forms.Label __valLabel = new global::Xamarin.Forms.Label();
                RegisterSourceInfo(__valLabel, 373, 14);
                {
                    global::Xamarin.Forms.Xaml.BindingExtension __binding = new global::Xamarin.Forms.Xaml.BindingExtension();
                    RegisterSourceInfo(__binding, 373, 20);
                    __binding.Path = "Title";
                    // A binding without a Source resolves against the BindingContext inherited
                    // from the parent, so Title, PropertyDamageDescription, Photos and the other
                    // paths must exist on whatever context this template is given.
                    global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__binding).ProvideValue(null);
                    __valLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, __bindingBase);
                }
                {
                    // Resolved once, when the template is built, by searching upward from the
                    // label through its parents and then the resource dictionaries. If
                    // "PageHeaderLabelStyle" is missing, creating the template throws instead of
                    // falling back to a default style.
                    global::Xamarin.Forms.Xaml.StaticResourceExtension __valStaticResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                    RegisterSourceInfo(__valStaticResource, 373, 43);
                    __valStaticResource.Key = "PageHeaderLabelStyle";
                    object __valStaticResourceResult = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__valStaticResource).ProvideValue(CreateServiceProvider(new object[] {
                                __valLabel, __visual}, global::Xamarin.Forms.VisualElement.StyleProperty, 373, 43));
                    __valLabel.Style = ((global::Xamarin.Forms.Style)(__valStaticResourceResult));
                }
                {
                    // The cast below to Color requires the "Primary" resource to be a Color. A
                    // resource of any other type makes the cast fail at runtime.
                    global::Xamarin.Forms.Xaml.StaticResourceExtension __valStaticResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                    RegisterSourceInfo(__valStaticResource, 373, 89);
                    __valStaticResource.Key = "Primary";
                    object __valStaticResourceResult = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__valStaticResource).ProvideValue(CreateServiceProvider(new object[] {
                                __valLabel, __visual}, global::Xamarin.Forms.VisualElement.BackgroundColorProperty, 373, 89));
                    __valLabel.BackgroundColor = ((global::Xamarin.Forms.Color)(__valStaticResourceResult));
                }
                __visual.Children.Add(__valLabel);
                {
                    global::Xamarin.Forms.StackLayout __valStackLayout = new global::Xamarin.Forms.StackLayout();
                    RegisterSourceInfo(__valStackLayout, 374, 14);
                    // Gives 10 units of margin on the left and right, and 5 units of padding at
                    // the bottom, the same as the photo block. This keeps the two blocks aligned
                    // with each other under their full-width headers.
                    __valStackLayout.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(10, 0, 10, 0));
                    __valStackLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0, 0, 0, 5));
                    {
                        global::Xamarin.Forms.Label __valLabel1 = new global::Xamarin.Forms.Label();
                        RegisterSourceInfo(__valLabel1, 375, 18);
                        {
                            global::SafetyIncidents.Helpers.TranslateExtension __translate = new global::SafetyIncidents.Helpers.TranslateExtension();
                            RegisterSourceInfo(__translate, 375, 24);
                            // TranslateExtension returns a binding rather than a fixed string, so
                            // the label text is attached with SetBinding. The localization key is
                            // passed exactly as written here.
                            __translate.Text = "LblDescPropertyDamage";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__translate).ProvideValue(CreateServiceProvider(new object[] {
                                        __valLabel1, __valStackLayout, __visual}, global::Xamarin.Forms.Label.TextProperty, 375, 24));
                            __valLabel1.SetBinding(global::Xamarin.Forms.Label.TextProperty, __bindingBase);
                        }
                        // "Medium" is a named font size that is turned into a platform-specific
                        // number at runtime. The converter needs the service provider to know
                        // which element and property it is sizing.
                        __valLabel1.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter)new global::Xamarin.Forms.FontSizeConverter()).ConvertFromInvariantString("Medium", CreateServiceProvider(new object[] {
                                    __valLabel1, __valStackLayout, __visual}, global::Xamarin.Forms.Label.FontSizeProperty, 376, 24)));
                        __valLabel1.SetValue(global::Xamarin.Forms.Label.FontAttributesProperty, new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold"));
                        __valLabel1.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Black);
                        __valStackLayout.Children.Add(__valLabel1);
                    }
                    {
                        global::Sri.Xamarin.Controls.TextBox __ctrlsTextbox = new global::Sri.Xamarin.Controls.TextBox();
                        RegisterSourceInfo(__ctrlsTextbox, 380, 18);
                        {
                            global::Xamarin.Forms.Xaml.BindingExtension __binding = new global::Xamarin.Forms.Xaml.BindingExtension();
                            RegisterSourceInfo(__binding, 380, 32);
                            // Two-way, so text typed in the box updates PropertyDamageDescription
                            // on the bound context, and changes made from code show up in the box.
                            __binding.Mode = global::Xamarin.Forms.BindingMode.TwoWay;
                            __binding.Path = "PropertyDamageDescription";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__binding).ProvideValue(null);
                            __ctrlsTextbox.SetBinding(global::Sri.Xamarin.Controls.TextBox.TextProperty, __bindingBase);
                        }
                        {
                            global::SafetyIncidents.Helpers.TranslateExtension __translate = new global::SafetyIncidents.Helpers.TranslateExtension();
                            RegisterSourceInfo(__translate, 381, 32);
                            __translate.Text = "LblHeaderTextDescPropertyDamage";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__translate).ProvideValue(CreateServiceProvider(new object[] {
                                        __ctrlsTextbox, __valStackLayout, __visual}, global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, 381, 32));
                            __ctrlsTextbox.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, __bindingBase);
                        }
                        // The header text is drawn above the control rather than beside it,
                        // matching the photo picker below.
                        __ctrlsTextbox.SetValue(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderDisplayProperty, global::Sri.Xamarin.Models.Enums.HeaderDisplayOption.AboveItem);
                        __ctrlsTextbox.SetValue(global::Sri.Xamarin.Controls.TextBox.IsMultilineProperty, true);
                        // The description box is capped at 5000 characters and can wrap over
                        // several lines.
                        __ctrlsTextbox.SetValue(global::Sri.Xamarin.Controls.TextBox.MaxLengthProperty, 5000);
                        __valStackLayout.Children.Add(__ctrlsTextbox);
                    }
                    {
                        global::Xamarin.Forms.Label __valLabel1 = new global::Xamarin.Forms.Label();
                        RegisterSourceInfo(__valLabel1, 386, 18);
                        {
                            global::SafetyIncidents.Helpers.TranslateExtension __translate = new global::SafetyIncidents.Helpers.TranslateExtension();
                            RegisterSourceInfo(__translate, 386, 24);
                            __translate.Text = "LblIndicateDamageAddingPhoto";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__translate).ProvideValue(CreateServiceProvider(new object[] {
                                        __valLabel1, __valStackLayout, __visual}, global::Xamarin.Forms.Label.TextProperty, 386, 24));
                            __valLabel1.SetBinding(global::Xamarin.Forms.Label.TextProperty, __bindingBase);
                        }
                        __valLabel1.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Black);
                        __valLabel1.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter)new global::Xamarin.Forms.FontSizeConverter()).ConvertFromInvariantString("Small", CreateServiceProvider(new object[] {
                                    __valLabel1, __valStackLayout, __visual}, global::Xamarin.Forms.Label.FontSizeProperty, 388, 24)));
                        __valStackLayout.Children.Add(__valLabel1);
                    }
                    __visual.Children.Add(__valStackLayout);
                }
                {
                    // The second header repeats the title label's style and background so both
                    // headers look the same. It uses static text rather than a binding to Title.
                    global::Xamarin.Forms.Label __valLabel1 = new global::Xamarin.Forms.Label();
                    RegisterSourceInfo(__valLabel1, 390, 14);
                    {
                        global::SafetyIncidents.Helpers.TranslateExtension __translate = new global::SafetyIncidents.Helpers.TranslateExtension();
                        RegisterSourceInfo(__translate, 390, 20);
                        __translate.Text = "LblOtherDamagePhotos";
                        global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__translate).ProvideValue(CreateServiceProvider(new object[] {
                                    __valLabel1, __visual}, global::Xamarin.Forms.Label.TextProperty, 390, 20));
                        __valLabel1.SetBinding(global::Xamarin.Forms.Label.TextProperty, __bindingBase);
                    }
                    {
                        global::Xamarin.Forms.Xaml.StaticResourceExtension __valStaticResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                        RegisterSourceInfo(__valStaticResource, 391, 20);
                        __valStaticResource.Key = "PageHeaderLabelStyle";
                        object __valStaticResourceResult = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__valStaticResource).ProvideValue(CreateServiceProvider(new object[] {
                                    __valLabel1, __visual}, global::Xamarin.Forms.VisualElement.StyleProperty, 391, 20));
                        __valLabel1.Style = ((global::Xamarin.Forms.Style)(__valStaticResourceResult));
                    }
                    {
                        global::Xamarin.Forms.Xaml.StaticResourceExtension __valStaticResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                        RegisterSourceInfo(__valStaticResource, 392, 20);
                        __valStaticResource.Key = "Primary";
                        object __valStaticResourceResult = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__valStaticResource).ProvideValue(CreateServiceProvider(new object[] {
                                    __valLabel1, __visual}, global::Xamarin.Forms.VisualElement.BackgroundColorProperty, 392, 20));
                        __valLabel1.BackgroundColor = ((global::Xamarin.Forms.Color)(__valStaticResourceResult));
                    }
                    __visual.Children.Add(__valLabel1);
                }
                {
                    global::Xamarin.Forms.StackLayout __valStackLayout = new global::Xamarin.Forms.StackLayout();
                    RegisterSourceInfo(__valStackLayout, 394, 14);
                    __valStackLayout.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(10, 0, 10, 0));
                    __valStackLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0, 0, 0, 5));
                    {
                        global::Sri.Xamarin.Controls.PhotoPicker __ctrlsPhotopicker = new global::Sri.Xamarin.Controls.PhotoPicker();
                        RegisterSourceInfo(__ctrlsPhotopicker, 395, 18);
                        // Photos taken with the camera go only into the bound list and are not
                        // also saved to the device gallery. UseMultiplePhotos lets one section
                        // hold more than a single image.
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PhotoPicker.SaveCameraImagesToGalleryProperty, false);
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PhotoPicker.UseMultiplePhotosProperty, true);
                        {
                            global::Xamarin.Forms.Xaml.BindingExtension __binding = new global::Xamarin.Forms.Xaml.BindingExtension();
                            RegisterSourceInfo(__binding, 398, 21);
                            __binding.Mode = global::Xamarin.Forms.BindingMode.TwoWay;
                            // The picker's image list is bound two-way to Photos, so photos added
                            // or deleted in the control are written back to the bound context, and
                            // a collection set from code is shown by the control.
                            __binding.Path = "Photos";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__binding).ProvideValue(null);
                            __ctrlsPhotopicker.SetBinding(global::Sri.Xamarin.Controls.PhotoPicker.ImagesBytesProperty, __bindingBase);
                        }
                        {
                            global::SafetyIncidents.Helpers.TranslateExtension __translate = new global::SafetyIncidents.Helpers.TranslateExtension();
                            RegisterSourceInfo(__translate, 399, 21);
                            __translate.Text = "LblDamagePhotos";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__translate).ProvideValue(CreateServiceProvider(new object[] {
                                        __ctrlsPhotopicker, __valStackLayout, __visual}, global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, 399, 21));
                            __ctrlsPhotopicker.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, __bindingBase);
                        }
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderDisplayProperty, global::Sri.Xamarin.Models.Enums.HeaderDisplayOption.AboveItem);
                        {
                            global::Xamarin.Forms.Xaml.BindingExtension __binding = new global::Xamarin.Forms.Xaml.BindingExtension();
                            RegisterSourceInfo(__binding, 401, 21);
                            // One-way binding: the context supplies the function the picker calls
                            // before deleting a photo. The control reads it and never writes it
                            // back.
                            __binding.Path = "ConfirmPhotoDeleteFunc";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__binding).ProvideValue(null);
                            __ctrlsPhotopicker.SetBinding(global::Sri.Xamarin.Controls.PhotoPicker.ConfirmDeletePhotoFuncProperty, __bindingBase);
                        }
                        // The picker accepts at most 50 images in this section. Each image's
                        // description is limited to 500 characters and is edited in a separate
                        // editor rather than inline.
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PhotoPicker.MaxImageCountProperty, 50);
                        __ctrlsPhotopicker.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                        // Centers the picker's buttons within the control. HorizontalOptions
                        // centers the control itself inside its block.
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PhotoPicker.JustifyButtonsProperty, new global::Xamarin.Forms.FlexJustifyTypeConverter().ConvertFromInvariantString("Center"));
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PhotoPicker.ShowDescriptionInEditorProperty, true);
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PhotoPicker.DescriptionMaxLengthProperty, 500);
                        {
                            global::Xamarin.Forms.Xaml.BindingExtension __binding = new global::Xamarin.Forms.Xaml.BindingExtension();
                            RegisterSourceInfo(__binding, 407, 21);
                            __binding.Mode = global::Xamarin.Forms.BindingMode.TwoWay;
                            __binding.Path = "CurrentPhotoDescription";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__binding).ProvideValue(null);
                            __ctrlsPhotopicker.SetBinding(global::Sri.Xamarin.Controls.PhotoPicker.DescriptionFromEditorProperty, __bindingBase);
                        }
                        {
                            global::Xamarin.Forms.Xaml.BindingExtension __binding = new global::Xamarin.Forms.Xaml.BindingExtension();
                            RegisterSourceInfo(__binding, 408, 21);
                            __binding.Mode = global::Xamarin.Forms.BindingMode.TwoWay;
                            // The selected photo index and the description editor are both
                            // two-way. The description is stored for whichever photo
                            // CurrentPhotoIndex points at, so the two paths are expected to stay
                            // in step on the bound context.
                            __binding.Path = "CurrentPhotoIndex";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__binding).ProvideValue(null);
                            __ctrlsPhotopicker.SetBinding(global::Sri.Xamarin.Controls.PhotoPicker.SelectedPhotoIndexProperty, __bindingBase);
                        }
                        __valStackLayout.Children.Add(__ctrlsPhotopicker);
                    }
                    __visual.Children.Add(__valStackLayout);
                }
                return __visual;
            }
        }
    }
}
