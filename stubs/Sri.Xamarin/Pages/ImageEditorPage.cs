// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the photo editor. No drawing tools
// here: it shows the image and, on Save, writes it unchanged to a temporary file and reports that file.
using System;
using System.IO;
using System.Threading;
using Xamarin.Forms;

namespace Sri.Xamarin.Pages
{
    public class ImageEditorPage : ContentPage
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ImageEditorPage), null,
                propertyChanged: (b, o, n) => ((ImageEditorPage)b)._Image.Source = (ImageSource)n);

        readonly Image _Image = new Image { VerticalOptions = LayoutOptions.FillAndExpand };

        public event EventHandler<ImageEditorSaveEventArgs> ImageEditorSave;

        public ImageEditorPage()
        {
            var save = new Button { Text = "Save", AutomationId = "ImageEditorSave" };
            save.Clicked += async (s, e) =>
            {
                var location = Path.Combine(Path.GetTempPath(), "edited_" + Guid.NewGuid().ToString("N") + ".jpg");
                if (ImageSource is StreamImageSource streamSource)
                {
                    using (var stream = await streamSource.Stream(CancellationToken.None))
                    using (var file = File.Create(location))
                    {
                        if (stream.CanSeek)
                            stream.Position = 0;
                        await stream.CopyToAsync(file);
                    }
                }
                else if (ImageSource is FileImageSource fileSource && File.Exists(fileSource.File))
                {
                    File.Copy(fileSource.File, location);
                }
                ImageEditorSave?.Invoke(this, new ImageEditorSaveEventArgs(location));
            };
            Content = new StackLayout { Children = { _Image, save } };
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }
    }
}
