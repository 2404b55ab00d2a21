// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a photo markup editor. Here it
// shows the photo and a save button; saving hands the (unchanged) picture back through ImageBytes.
using System.IO;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class PhotoEditor : ContentView
    {
        public static readonly BindableProperty ImageBytesProperty = BindableProperty.Create(
            nameof(ImageBytes), typeof(byte[]), typeof(PhotoEditor), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((PhotoEditor)b).ShowImage());

        public static readonly BindableProperty SaveButtonTextProperty = BindableProperty.Create(
            nameof(SaveButtonText), typeof(string), typeof(PhotoEditor), "Save",
            propertyChanged: (b, o, n) => ((PhotoEditor)b)._SaveButton.Text = (string)n);

        public static readonly BindableProperty IsEditingProperty = BindableProperty.Create(
            nameof(IsEditing), typeof(bool), typeof(PhotoEditor), false);

        private readonly Image _Image = new Image { Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.FillAndExpand };
        private readonly Button _SaveButton = new Button { Text = "Save" };

        public PhotoEditor()
        {
            _SaveButton.Clicked += (s, e) =>
            {
                var bytes = ImageBytes;
                if (bytes != null)
                {
                    // A copy, so the bound property sees a new value.
                    ImageBytes = (byte[])bytes.Clone();
                }
            };
            Content = new StackLayout { Children = { _Image, _SaveButton } };
        }

        public byte[] ImageBytes
        {
            get => (byte[])GetValue(ImageBytesProperty);
            set => SetValue(ImageBytesProperty, value);
        }

        public string SaveButtonText
        {
            get => (string)GetValue(SaveButtonTextProperty);
            set => SetValue(SaveButtonTextProperty, value);
        }

        /// <summary>True while a markup stroke is being drawn (never, here).</summary>
        public bool IsEditing
        {
            get => (bool)GetValue(IsEditingProperty);
            set => SetValue(IsEditingProperty, value);
        }

        private void ShowImage()
        {
            var bytes = ImageBytes;
            _Image.Source = bytes == null ? null : ImageSource.FromStream(() => new MemoryStream(bytes));
        }
    }
}
