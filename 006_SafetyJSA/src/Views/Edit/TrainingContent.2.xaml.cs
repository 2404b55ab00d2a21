using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views.Edit
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TrainingContent : ContentView
	{
		 public TrainingContent ()
		{
			this.InitializeComponent ();
		}

		private View CreateTaskView()
		{
			var header = new Grid
			{
				BackgroundColor = Color.Gray,
				Padding = new Thickness(5),
				HeightRequest = 30
			};

			var tapGesture = new TapGestureRecognizer();
			// The header's own BindingContext is the task item, so the command is looked up
			// through the page-level context instead of the item.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TrainingViewModel.AddEditTasksCommand", source: @this));
			header.GestureRecognizers.Add(tapGesture);

			// Name takes all remaining width, and the arrow column sizes to the image, keeping the
			// arrow right-aligned.
			header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var nameLabel = new Label { TextColor = Color.White };
			// Bound relative to the task item that the data template supplies.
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

			// The left margin of 25 indents the hazards beneath their task.
			var hazardsLayout = new StackLayout { Margin = new Thickness(25, 0, 0, 0) };
			hazardsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Hazards");
			BindableLayout.SetItemTemplate(hazardsLayout, new DataTemplate(CreateHazardView));
			taskLayout.Children.Add(hazardsLayout);

			return taskLayout;
		}
	}
}
