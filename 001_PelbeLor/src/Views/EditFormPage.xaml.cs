/*
 * Builds, in code, the rows of the question list on the edit form page. The constructor gives
 * QuestionsLayout a DataTemplate that calls h.LoadDataTemplate once per item. Each resulting grid
 * binds its labels, image and status frame to that item, and gets its tap command from the page's
 * BindingContext. Styles, converters and the "this" reference are looked up by walking
 * parentValues in order; for resources only, the application's dictionary is tried last.
 */
using PelbeLor.Helpers;
using PelbeLor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace PelbeLor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditFormPage : ContentPage
	{
		public EditFormPage()
		{
            // QuestionsLayout is assigned by InitializeComponent, so the template can only be set
            // after this call.
            InitializeComponent();
            // The question rows: built by h, tapping one runs the view model's SelectItemCommand.
            BindableLayout.SetItemTemplate(QuestionsLayout, new DataTemplate(new h { parentValues = new object[] { this } }.LoadDataTemplate));
		}

        private sealed partial class h
        {
            /// <summary>
            /// The elements round a row, nearest first: the page, whose name scope holds "this" and
            /// whose resources come before the application's.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Every call builds a new grid, so no views are shared between rows. The item itself
            /// is never read here: it reaches the row as its BindingContext, which the bindings
            /// below use.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid { Margin = new Thickness(5, 10, 5, 10) };
                // Gives each row its own name scope, separate from the page's.
                NameScope.SetNameScope(grid, new NameScope());

                var tapGestureRecognizer = new TapGestureRecognizer();
                // The path starts at the page found under "this", so SelectItemCommand is read
                // from the page's BindingContext rather than from the row's item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectItemCommand", source: FindReference("this")));
                // The "." binding passes the row's whole item as the command parameter.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGestureRecognizer);

                // The question column takes the remaining width, and the two Auto columns size to
                // their content. Row 1, one unit high, holds the divider.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var questionLabel = new Label();
                questionLabel.SetBinding(Label.TextProperty, "Question");
                questionLabel.Style = (Style)FindResource("MediumInfoLabelStyle");
                grid.Children.Add(questionLabel);

                var stackLayout = new StackLayout();
                // The signature image shares column 1 with this stack, and their visibility
                // bindings decide which of them shows.
                Grid.SetColumn(stackLayout, 1);

                var photoLabel = new Label();
                // The extension is asked for a binding, with no service provider, and the label
                // text comes from that binding.
                photoLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "LblPhoto" }).ProvideValue(null));
                photoLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPhotoAvailable");
                photoLabel.LineBreakMode = LineBreakMode.NoWrap;
                photoLabel.Margin = new Thickness(0);
                stackLayout.Children.Add(photoLabel);

                var notesLabel = new Label();
                notesLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "LblNotes" }).ProvideValue(null));
                notesLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNotesAvailable");
                notesLabel.LineBreakMode = LineBreakMode.NoWrap;
                notesLabel.Margin = new Thickness(0);
                stackLayout.Children.Add(notesLabel);

                grid.Children.Add(stackLayout);

                var signatureImage = new Image { HeightRequest = 30, WidthRequest = 107 };
                Grid.SetColumn(signatureImage, 1);
                signatureImage.SetBinding(Image.SourceProperty, "SignatureImageUrl");
                signatureImage.SetBinding(VisualElement.IsVisibleProperty, "IsSignatureAvailable");
                grid.Children.Add(signatureImage);

                var statusFrame = new Frame();
                Grid.SetColumn(statusFrame, 2);
                statusFrame.Style = (Style)FindResource("QuestionStatusFrameStyle");
                // If a key is missing, FindResource returns null and the cast passes null through.
                // An entry of another type makes the cast throw.
                statusFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSignatureAvailable", converter: (IValueConverter)FindResource("InvertBool")));
                statusFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CurrentColor", converter: (IValueConverter)FindResource("hexToColor")));
                statusFrame.HasShadow = false;
                grid.Children.Add(statusFrame);

                var line = new Line
                {
                    HeightRequest = 1,
                    BackgroundColor = Color.Black,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(line, 1);
                Grid.SetColumnSpan(line, 3);
                grid.Children.Add(line);

                return grid;
            }

            /// <summary>
            /// Returns the first match from the bindables' name scopes, nearest first. It returns
            /// null when parentValues is null or no scope holds the name.
            /// </summary>
            private object FindReference(string name)
            {
                if (parentValues == null)
                    return null;
                foreach (var value in parentValues)
                {
                    if (value is BindableObject bindable)
                    {
                        var found = NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }

            /// <summary>
            /// Earlier elements win, so a page resource hides an application resource with the same
            /// key.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var value in parentValues)
                    {
                        if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                            return resource;
                    }
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationResource))
                    return applicationResource;
                return null;
            }
        }
	}
}
