/*
 * Builds the item templates for a training edit screen's lists (tasks with nested hazards and
 * controls, PPE, trainings, chemicals and photos) in code, and widens the action buttons for
 * Spanish text. The constructor loads the XAML, sizes the buttons, then gives each BindableLayout
 * its template. Tap gestures in the task, hazard, control and photo rows bind through this view's
 * own BindingContext to commands on TrainingViewModel, and all but the task header pass the tapped
 * item as the parameter. Converters are looked up by key when each row is created, first in view
 * resources and then in application resources.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Essentials;
using Sri.Xamarin.Controls;
using Splat;
using SafetyJSA.Helpers;
using SafetyJSA.LocalizationResources;

namespace SafetyJSA.Views.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingContent : ContentView
    {
        /// <summary>
        /// Resolved from the Splat locator when the view is created, so IVariables must be
        /// registered before this view is built; SetElementSize reads it straight away.
        /// </summary>
        private readonly IVariables _Variables = Locator.Current.GetService<IVariables>();

        public TrainingContent()
        {
            // InitializeComponent has to run first because it creates the named buttons and
            // layouts that SetElementSize and the template calls below use.
            InitializeComponent();
            SetElementSize();

            BindableLayout.SetItemTemplate(TasksLayout, new DataTemplate(CreateTaskView));
            // PPE and trainings share the same numbered read-only row, while chemicals use the
            // name and description row built by CreateTrainingItem.
            BindableLayout.SetItemTemplate(PPELayout, CreateReadTemplate());
            BindableLayout.SetItemTemplate(TrainingsLayout, CreateReadTemplate());
            BindableLayout.SetItemTemplate(ChemicalsLayout, new DataTemplate(CreateTrainingItem));
            BindableLayout.SetItemTemplate(PhotosLayout, CreatePhotoItemTemplate());
        }

        private void SetElementSize()
        {
            // Only Spanish changes the sizes; for any other language the widths from the XAML stay
            // as they are.
            if(_Variables.IsSpanish())
            {
                // The platform name is lowered and compared with "android" below, so the check
                // does not depend on case.
                var platform = DeviceInfo.Platform.ToString();

                if (_Variables.IsTablet())
                {
                    PreviewButton.WidthRequest = 550;
                    EmailButton.WidthRequest = 550;

                    BtnUpdateJSA.WidthRequest = 550;
                    CloneButton.WidthRequest = 550;
                    BtnDeleteJSA.WidthRequest = 550;
                }
                else
                {
                    PreviewButton.WidthRequest = 320;
                    EmailButton.WidthRequest = 320;

                    BtnUpdateJSA.WidthRequest = 320;
                    CloneButton.WidthRequest = 320;
                    BtnDeleteJSA.WidthRequest = 320;

                    // Reached only in the phone branch, so only Android phones get the taller
                    // email button.
                    if (!String.IsNullOrEmpty(platform) && platform.ToLower() == "android" && !_Variables.IsTablet())
                    {
                        EmailButton.HeightRequest = 60;
                    }
                }
            }
        }

		/// <summary>
		/// Builds one task: a gray header row with the task name and an arrow, followed by an
		/// indented list of its hazards, each made by CreateHazardView.
		/// </summary>
		private View CreateTaskView()
		{
			var header = new Grid
			{
				BackgroundColor = Color.Gray,
				Padding = new Thickness(5),
				HeightRequest = 30
			};

			var tapGesture = new TapGestureRecognizer();
			// The binding source is this view rather than the task item, so the command comes from
			// this view's BindingContext.TrainingViewModel. The header sets no CommandParameter,
			// so the command gets null rather than the tapped task.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TrainingViewModel.AddEditTasksCommand", source: @this));
			header.GestureRecognizers.Add(tapGesture);

			header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var nameLabel = new Label { TextColor = Color.White };
			nameLabel.SetBinding(Label.TextProperty, "Name");
			header.Children.Add(nameLabel);

			var arrowImage = new Image
			{
				Source = "ItemSelectArrow.png",
				HeightRequest = 20,
				Opacity = 0.3
			};
			Grid.SetColumn(arrowImage, 1);
			header.Children.Add(arrowImage);

			var taskLayout = new StackLayout();
			taskLayout.Children.Add(header);

			var hazardsLayout = new StackLayout { Margin = new Thickness(25, 0, 0, 0) };
			hazardsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Hazards");
			BindableLayout.SetItemTemplate(hazardsLayout, new DataTemplate(CreateHazardView));
			taskLayout.Children.Add(hazardsLayout);

			return taskLayout;
		}

		/// <summary>
		/// Passes this view as root so the hazard row's command bindings and converter lookups
		/// resolve against this view.
		/// </summary>
		private object CreateHazardView()
		{
			return new HazardsTemplate.HazardItemTemplate { root = this }.LoadDataTemplate();
		}

		private sealed partial class ControlItemTemplate
		{
			internal TrainingContent root;

			/// <summary>
			/// Makes a fresh DataTemplate for each control row and creates its content at once, so
			/// every control gets its own view tree.
			/// </summary>
			internal object LoadDataTemplate()
			{
				return root.CreateControlItemTemplate().CreateContent();
			}
		}

		private sealed partial class HazardsTemplate
		{
			internal sealed partial class HazardItemTemplate
			{
				internal TrainingContent root;

				/// <summary>
				/// Lays a hazard out as a light gray grid with three columns and two rows. The name
				/// sits in row 0, the notes span the first two columns of row 1, and the risk badge
				/// and arrow span both rows in columns 1 and 2. Below it, an indented bordered
				/// frame lists the hazard's Controls using the control template.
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
					editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TrainingViewModel.AddEditHazardsCommand", source: root));
					// The "." path passes the whole hazard item to AddEditHazardsCommand.
					editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
					itemGrid.GestureRecognizers.Add(editTap);

					itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
					itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
					itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
					itemGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
					itemGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

					var nameLabel = new Label();
					nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
					// The name's text colour comes from the HazardColorConv converter applied to
					// the Name value. If the key is not found the converter is null and the
					// binding has no converter.
					nameLabel.SetBinding(Label.TextColorProperty, new Binding("Name", converter: GetConverter("HazardColorConv")));
					itemGrid.Children.Add(nameLabel);

					var notesLabel = new Label
					{
						FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold,Italic"),
						TextColor = Color.Black
					};
					Grid.SetRow(notesLabel, 1);
					Grid.SetColumnSpan(notesLabel, 2);
					// The notes text uses the localized LblFormatNotes as its format string, and
					// the label shows only while IsNotesVisible is true.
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
					Grid.SetRowSpan(riskFrame, 2);
					// The badge colour comes from RiskLetter through RiskLetterColorConv, and the
					// whole badge is hidden when IsRiskLevelVisible is false.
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
					// Control rows get the same root, so their command binding also resolves
					// against this view.
					controlTemplate.root = root;
					BindableLayout.SetItemTemplate(controlsLayout, new DataTemplate(controlTemplate.LoadDataTemplate));

					controlsFrame.Content = controlsLayout;
					hazardLayout.Children.Add(controlsFrame);

					return hazardLayout;
				}

				/// <summary>
				/// Looks only in root's own Resources and then in the application's, not in root's
				/// ancestors as FindConverter does. The first dictionary that holds the key wins.
				/// If that entry is not an IValueConverter, the result is null and the application
				/// dictionary is not tried.
				/// </summary>
				private IValueConverter GetConverter(string key)
				{
					if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out var value))
					{
						return value as IValueConverter;
					}

					if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					{
						return appValue as IValueConverter;
					}

					return null;
				}
			}
		}

        /// <summary>
        /// Builds the item template for a training control row.
        /// </summary>
        private DataTemplate CreateControlItemTemplate()
        {
            // The lambda runs once per control item, so FindConverter is called when each row is
            // created and not when the template is built.
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.TrainingViewModel.AddEditControlsCommand", source: this));
                // Passes the tapped control item to AddEditControlsCommand.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var grid = new Grid
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(3),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                grid.GestureRecognizers.Add(tapGesture);

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                nameLabel.SetBinding(Label.TextColorProperty,
                    new Binding("Name", converter: FindConverter("ControlColorConv")));
                grid.Children.Add(nameLabel);

                var notesLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                    TextColor = Color.Black
                };
                // The notes sit under the name in column 0, and the arrow spans both rows so it
                // stays beside the pair.
                Grid.SetRow(notesLabel, 1);
                notesLabel.SetBinding(Label.TextProperty,
                    new Binding("Notes", stringFormat: AppResources.LblFormatNotes));
                notesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotesVisible"));
                grid.Children.Add(notesLabel);

                var arrowImage = new Image
                {
                    Source = ImageSource.FromFile("ItemSelectArrow.png"),
                    HeightRequest = 20,
                    Opacity = 0.3
                };
                Grid.SetColumn(arrowImage, 1);
                Grid.SetRowSpan(arrowImage, 2);
                grid.Children.Add(arrowImage);

                return grid;
            });
        }

        /// <summary>
        /// CreateReadTemplate and CreateEditTemplate both produce the same row from CreateItemRow.
        /// </summary>
        DataTemplate CreateReadTemplate()
        {
            return new DataTemplate(() => CreateItemRow());
        }

        DataTemplate CreateEditTemplate()
        {
            return new DataTemplate(() => CreateItemRow());
        }

        /// <summary>
        /// Builds a fixed-height 30 gray row with a number and name side by side and an arrow on
        /// the right. It adds no tap gesture, so these rows have no command attached here.
        /// </summary>
        static View CreateItemRow()
        {
            var grid = new Grid
            {
                BackgroundColor = Color.LightGray,
                Padding = new Thickness(5),
                HeightRequest = 30
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var stack = new StackLayout { Orientation = StackOrientation.Horizontal };

            var numberLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            // The "{0}." format turns a SequenceNumber of 3 into "3.".
            numberLabel.SetBinding(Label.TextProperty, "SequenceNumber", stringFormat: "{0}.");
            stack.Children.Add(numberLabel);

            var nameLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            stack.Children.Add(nameLabel);

            grid.Children.Add(stack);

            var arrow = new Image
            {
                Source = "ItemSelectArrow.png",
                HeightRequest = 20,
                Opacity = 0.3
            };
            Grid.SetColumn(arrow, 1);
            grid.Children.Add(arrow);

            return grid;
        }

		/// <summary>
		/// Builds a chemical row with Name and Description in two equal star columns and an arrow
		/// in the auto-width third column.
		/// </summary>
		private static View CreateTrainingItem () {
			// A minimum height is used rather than a fixed one, so labels of up to three lines can
			// make the row taller, while longer text is cut at the tail.
			var grid = new Grid {
				BackgroundColor = Color.LightGray,
				Padding = new Thickness (5.0),
				MinimumHeightRequest = 30.0
			};
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });

			var nameLabel = new Label {
				TextColor = Color.Black,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
				MaxLines = 3,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			nameLabel.SetBinding (Label.TextProperty, "Name");
			grid.Children.Add (nameLabel);

			var descriptionLabel = new Label {
				TextColor = Color.Black,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
				MaxLines = 3,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			Grid.SetColumn (descriptionLabel, 1);
			descriptionLabel.SetBinding (Label.TextProperty, "Description");
			grid.Children.Add (descriptionLabel);

			var arrow = new Image {
				Source = ImageSource.FromFile ("ItemSelectArrow.png"),
				HeightRequest = 20.0,
				Opacity = 0.3
			};
			Grid.SetColumn (arrow, 2);
			grid.Children.Add (arrow);

			return grid;
		}

        private DataTemplate CreatePhotoItemTemplate()
        {
            // Each photo row shows an 80 by 60 thumbnail that spans both rows. The Description is
            // at the top of the middle column with the Task under it, and the arrow is on the
            // right.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.LightGray,
                    Padding = new Thickness(5)
                };

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.TrainingViewModel.EditPhotoCommand", source: this));
                // Passes the tapped photo item to EditPhotoCommand, which is read from this view's
                // BindingContext like the other commands.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var photo = new Image
                {
                    WidthRequest = 80,
                    HeightRequest = 60
                };
                // The image source is bound straight to the item's File value.
                photo.SetBinding(Image.SourceProperty, new Binding("File"));
                Grid.SetRowSpan(photo, 2);
                grid.Children.Add(photo);

                var description = new Label
                {
                    TextColor = Color.Black,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                };
                description.SetBinding(Label.TextProperty, new Binding("Description"));
                Grid.SetColumn(description, 1);
                grid.Children.Add(description);

                var task = new Label
                {
                    TextColor = Color.Black,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                };
                task.SetBinding(Label.TextProperty, new Binding("Task", stringFormat: "{0}"));
                // Visibility of the task label comes from StringVisConverter applied to Task. If
                // that converter is not found, the raw Task value is bound to IsVisible.
                task.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Task", converter: FindConverter("StringVisConverter")));
                Grid.SetColumn(task, 1);
                Grid.SetRow(task, 1);
                grid.Children.Add(task);

                var arrow = new Image
                {
                    Source = ImageSource.FromFile("ItemSelectArrow.png"),
                    HeightRequest = 20,
                    Opacity = 0.3
                };
                Grid.SetColumn(arrow, 2);
                Grid.SetRowSpan(arrow, 2);
                grid.Children.Add(arrow);

                return grid;
            });
        }

        /// <summary>
        /// Walks from this view up through its Parent chain and checks each visual element's
        /// Resources, then falls back to the application resources. The nearest dictionary holding
        /// the key wins, even when its value is not an IValueConverter, in which case null is
        /// returned. A view not yet attached to a parent only sees its own and the application's
        /// resources.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            Element element = this;
            while (element != null)
            {
                if (element is VisualElement visual && visual.Resources != null
                    && visual.Resources.TryGetValue(key, out var value))
                {
                    return value as IValueConverter;
                }
                element = element.Parent;
            }

            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue as IValueConverter;
            }

            // Returning null leaves the binding with no converter rather than raising an error.
            return null;
        }
    }
}
