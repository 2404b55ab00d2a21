using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using Sri.Xamarin.Controls;
using Sri.Xamarin.Models.Enums;
using Point = Xamarin.Forms.Point;

namespace SafetyIncidents.Views
{
	public partial class SectionTemplatesDictionary : ResourceDictionary
	{
		public SectionTemplatesDictionary ()
		{
			// Registered under this key so pages can reference the template as a static resource.
			this.Add("PHOTO_SECTION_TEMPLATE", PHOTO_SECTION_TEMPLATE()); 
		}
		
		private DataTemplate PHOTO_SECTION_TEMPLATE()
		{
			// The factory runs once per use of the template, so every section gets fresh controls.
			return new DataTemplate(() =>
			{
				StackLayout sl_outer = new StackLayout();
				// Each templated instance gets its own name scope, so names never clash between
				// sections created from the same template.
				NameScope nameScopeFor_0 = new NameScope();
				NameScope.SetNameScope(sl_outer, nameScopeFor_0);
		
				{
					Label l_outer = new Label();
					l_outer.Style = (Style) new StaticResourceExtension
						{
							Key = "PageHeaderLabelStyle",
						}.ProvideValue(new
						ParentValueProvider(new object[] { l_outer, sl_outer, this }, VisualElement.StyleProperty, nameScopeFor_0));
					var yOutput = new Binding() {
						Path = "Title"
					};
					l_outer.SetBinding(Label.TextProperty, yOutput);
					sl_outer.Children.Add(l_outer);
				}
				StackLayout sl_inner = new StackLayout();
				sl_inner.SetValue(View.MarginProperty, new Thickness((global::System.Double) 10, (global::System.Double) 0, (global::System.Double) 10, (global::System.Double) 0));
				sl_inner.SetValue(Layout.PaddingProperty, new Thickness((global::System.Double) 0, (global::System.Double) 0, (global::System.Double) 0, (global::System.Double) 5));
				PhotoPicker pp_1 = new PhotoPicker();
				pp_1.SetValue(PhotoPicker.SaveCameraImagesToGalleryProperty, false);
				pp_1.SetValue(PhotoPicker.UseMultiplePhotosProperty, true);
				// Two-way, so photos added or removed in the picker are written back to the bound
				// Photos.
				var yOutput2 = new Binding() {
					Mode = BindingMode.TwoWay,
					Path = "Photos"
				};
				pp_1.SetBinding(PhotoPicker.ImagesBytesProperty, yOutput2);
				pp_1.SetBinding(PrimaryControlBase.HeaderTextProperty, (BindingBase) new SafetyIncidents.Helpers.TranslateExtension
				{
					Text = "LblPhotoList"
				}.ProvideValue(new
				ParentValueProvider(new object[] { pp_1, sl_inner, sl_outer, this }, PrimaryControlBase.HeaderTextProperty, nameScopeFor_0)));
				pp_1.SetValue(PrimaryControlBase.HeaderDisplayProperty, Sri.Xamarin.Models.Enums.HeaderDisplayOption.HeaderOnly);
				var yOutput3 = new Binding() {
					Path = "ConfirmPhotoDeleteFunc"
				};
				pp_1.SetBinding(PhotoPicker.ConfirmDeletePhotoFuncProperty, yOutput3);
				// The picker allows at most 50 photos.
				pp_1.SetValue(PhotoPicker.MaxImageCountProperty, 50);
				pp_1.SetValue(PhotoPicker.JustifyButtonsProperty, (FlexJustify) new global::Xamarin.Forms.FlexJustifyTypeConverter().ConvertFromInvariantString("Center"));
				pp_1.SetValue(PhotoPicker.ShowDescriptionInEditorProperty, true);
				// Photo descriptions are limited to 500 characters.
				pp_1.SetValue(PhotoPicker.DescriptionMaxLengthProperty, 500);
				var yOutput4 = new Binding() {
					Mode = BindingMode.TwoWay,
					Path = "CurrentPhotoDescription"
				};
				pp_1.SetBinding(PhotoPicker.DescriptionFromEditorProperty, yOutput4);
				var yOutput5 = new Binding() {
					Mode = BindingMode.TwoWay,
					Path = "CurrentPhotoIndex"
				};
				// Two-way, so the selected photo and its description stay in step with the bound
				// properties.
				pp_1.SetBinding(PhotoPicker.SelectedPhotoIndexProperty, yOutput5);
				sl_inner.Children.Add(pp_1);
				sl_outer.Children.Add(sl_inner);
				return sl_outer;
			});
		}

		/// <summary>
		/// Supplies markup extensions with the target object, its parent chain and the name scope,
		/// so StaticResource and Translate can resolve as they would from XAML.
		/// </summary>
		private sealed class ParentValueProvider : IServiceProvider
		{
			private readonly SimpleValueTargetProvider valueTargetProvider;

			public ParentValueProvider(object[] objectAndParents, object targetProperty, INameScope nameScope)
			{
				valueTargetProvider = new SimpleValueTargetProvider(objectAndParents, targetProperty, nameScope);
			}

			public object GetService(Type serviceType)
			{
				// IProvideValueTarget and IReferenceProvider are the only services answered; any
				// other request gets null.
				if (serviceType == typeof(IProvideValueTarget) || serviceType == typeof(IReferenceProvider))
					return valueTargetProvider;
				return null;
			}
		}
	}
}
