// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the photos of a field, with a header.
// "Add photo" takes a picture file named at the host's screen (the phone's camera and gallery);
// "Delete photo N" removes one after ConfirmDeletePhotoFunc agrees.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class PhotoPicker : PrimaryControlBase
    {
        public static readonly BindableProperty AutoCropSinglePhotoProperty = BindableProperty.Create(
            nameof(AutoCropSinglePhoto), typeof(bool), typeof(PhotoPicker), false);

        /// <summary>The phone crops a single photo to the document it shows; here photos are kept as taken.</summary>
        public bool AutoCropSinglePhoto
        {
            get => (bool)GetValue(AutoCropSinglePhotoProperty);
            set => SetValue(AutoCropSinglePhotoProperty, value);
        }

        public static readonly BindableProperty ImagesBytesProperty = BindableProperty.Create(
            nameof(ImagesBytes), typeof(ObservableCollection<byte[]>), typeof(PhotoPicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((PhotoPicker)b).OnImagesChanged(o, n));

        public static readonly BindableProperty ConfirmDeletePhotoFuncProperty = BindableProperty.Create(
            nameof(ConfirmDeletePhotoFunc), typeof(Func<Task<bool>>), typeof(PhotoPicker), null);

        public static readonly BindableProperty MaxImageCountProperty = BindableProperty.Create(
            nameof(MaxImageCount), typeof(int), typeof(PhotoPicker), 1);

        public static readonly BindableProperty UseMultiplePhotosProperty = BindableProperty.Create(
            nameof(UseMultiplePhotos), typeof(bool), typeof(PhotoPicker), false);

        public static readonly BindableProperty SaveCameraImagesToGalleryProperty = BindableProperty.Create(
            nameof(SaveCameraImagesToGallery), typeof(bool), typeof(PhotoPicker), false);

        public static readonly BindableProperty ImageBytesProperty = BindableProperty.Create(
            nameof(ImageBytes), typeof(byte[]), typeof(PhotoPicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((PhotoPicker)b).ShowPhotos());

        public static readonly BindableProperty ButtonLayoutDirectionProperty = BindableProperty.Create(
            nameof(ButtonLayoutDirection), typeof(FlexDirection), typeof(PhotoPicker), FlexDirection.Row);

        public static readonly BindableProperty IsGalleryButtonShownProperty = BindableProperty.Create(
            nameof(IsGalleryButtonShown), typeof(bool), typeof(PhotoPicker), true);

        public static readonly BindableProperty JustifyButtonsProperty = BindableProperty.Create(
            nameof(JustifyButtons), typeof(FlexJustify), typeof(PhotoPicker), FlexJustify.Start);

        public static readonly BindableProperty ShowDescriptionInEditorProperty = BindableProperty.Create(
            nameof(ShowDescriptionInEditor), typeof(bool), typeof(PhotoPicker), false);

        public static readonly BindableProperty DescriptionMaxLengthProperty = BindableProperty.Create(
            nameof(DescriptionMaxLength), typeof(int), typeof(PhotoPicker), int.MaxValue);

        /// <summary>The description of the selected photo, as typed in the picker's editor.</summary>
        public static readonly BindableProperty DescriptionFromEditorProperty = BindableProperty.Create(
            nameof(DescriptionFromEditor), typeof(string), typeof(PhotoPicker), null, BindingMode.TwoWay);

        public static readonly BindableProperty SelectedPhotoIndexProperty = BindableProperty.Create(
            nameof(SelectedPhotoIndex), typeof(int), typeof(PhotoPicker), -1, BindingMode.TwoWay);

        public static readonly BindableProperty DisplaySelectedPhotosProperty = BindableProperty.Create(
            nameof(DisplaySelectedPhotos), typeof(bool), typeof(PhotoPicker), true);

        /// <summary>Why the last photo was not added (e.g. the limit was reached); empty when none.</summary>
        public static readonly BindableProperty ErrorMessageProperty = BindableProperty.Create(
            nameof(ErrorMessage), typeof(string), typeof(PhotoPicker), null, BindingMode.TwoWay);

        public static readonly BindableProperty ShowErrorMessagesProperty = BindableProperty.Create(
            nameof(ShowErrorMessages), typeof(bool), typeof(PhotoPicker), false);

        public bool DisplaySelectedPhotos
        {
            get => (bool)GetValue(DisplaySelectedPhotosProperty);
            set => SetValue(DisplaySelectedPhotosProperty, value);
        }

        public string ErrorMessage
        {
            get => (string)GetValue(ErrorMessageProperty);
            set => SetValue(ErrorMessageProperty, value);
        }

        public bool ShowErrorMessages
        {
            get => (bool)GetValue(ShowErrorMessagesProperty);
            set => SetValue(ShowErrorMessagesProperty, value);
        }

        public FlexJustify JustifyButtons
        {
            get => (FlexJustify)GetValue(JustifyButtonsProperty);
            set => SetValue(JustifyButtonsProperty, value);
        }

        public bool ShowDescriptionInEditor
        {
            get => (bool)GetValue(ShowDescriptionInEditorProperty);
            set => SetValue(ShowDescriptionInEditorProperty, value);
        }

        public int DescriptionMaxLength
        {
            get => (int)GetValue(DescriptionMaxLengthProperty);
            set => SetValue(DescriptionMaxLengthProperty, value);
        }

        public string DescriptionFromEditor
        {
            get => (string)GetValue(DescriptionFromEditorProperty);
            set => SetValue(DescriptionFromEditorProperty, value);
        }

        public int SelectedPhotoIndex
        {
            get => (int)GetValue(SelectedPhotoIndexProperty);
            set => SetValue(SelectedPhotoIndexProperty, value);
        }

        private readonly StackLayout _Photos = new StackLayout();

        public PhotoPicker()
        {
            var add = new Button { Text = "Add photo" };
            add.Clicked += async (s, e) => await AddPhoto();
            var error = new Label { TextColor = Color.Red };
            error.SetBinding(Label.TextProperty, new Binding(nameof(ErrorMessage), source: this));
            error.SetBinding(IsVisibleProperty, new Binding(nameof(ShowErrorMessages), source: this));
            // The description of the photo being added or the selected one (ShowDescriptionInEditor).
            var description = new Editor { Placeholder = "Photo description" };
            description.SetBinding(Editor.TextProperty, new Binding(nameof(DescriptionFromEditor), BindingMode.TwoWay, source: this));
            description.SetBinding(IsVisibleProperty, new Binding(nameof(ShowDescriptionInEditor), source: this));
            SetBody(_Photos);
            SetBody(description);
            SetBody(add);
            SetBody(error);
        }

        public ObservableCollection<byte[]> ImagesBytes
        {
            get => (ObservableCollection<byte[]>)GetValue(ImagesBytesProperty);
            set => SetValue(ImagesBytesProperty, value);
        }

        public Func<Task<bool>> ConfirmDeletePhotoFunc
        {
            get => (Func<Task<bool>>)GetValue(ConfirmDeletePhotoFuncProperty);
            set => SetValue(ConfirmDeletePhotoFuncProperty, value);
        }

        public int MaxImageCount
        {
            get => (int)GetValue(MaxImageCountProperty);
            set => SetValue(MaxImageCountProperty, value);
        }

        public bool UseMultiplePhotos
        {
            get => (bool)GetValue(UseMultiplePhotosProperty);
            set => SetValue(UseMultiplePhotosProperty, value);
        }

        public bool SaveCameraImagesToGallery
        {
            get => (bool)GetValue(SaveCameraImagesToGalleryProperty);
            set => SetValue(SaveCameraImagesToGalleryProperty, value);
        }

        /// <summary>The single photo when no ImagesBytes list is bound.</summary>
        public byte[] ImageBytes
        {
            get => (byte[])GetValue(ImageBytesProperty);
            set => SetValue(ImageBytesProperty, value);
        }

        public FlexDirection ButtonLayoutDirection
        {
            get => (FlexDirection)GetValue(ButtonLayoutDirectionProperty);
            set => SetValue(ButtonLayoutDirectionProperty, value);
        }

        public bool IsGalleryButtonShown
        {
            get => (bool)GetValue(IsGalleryButtonShownProperty);
            set => SetValue(IsGalleryButtonShownProperty, value);
        }

        private async Task AddPhoto()
        {
            if (ImagesBytes == null)
            {
                var file = await HostScreen.Ask("photo file");
                if (!string.IsNullOrWhiteSpace(file) && File.Exists(file.Trim()))
                    ImageBytes = File.ReadAllBytes(file.Trim());
                return;
            }
            var max = UseMultiplePhotos ? MaxImageCount : 1;
            if (ImagesBytes == null || ImagesBytes.Count >= max)
            {
                ErrorMessage = $"No more than {max} images can be added.";
                return;
            }
            var path = await HostScreen.Ask("photo file");
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path.Trim()))
                return;
            ImagesBytes.Add(File.ReadAllBytes(path.Trim()));
        }

        private void OnImagesChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldImages)
                oldImages.CollectionChanged -= OnImagesCollectionChanged;
            if (newValue is INotifyCollectionChanged newImages)
                newImages.CollectionChanged += OnImagesCollectionChanged;
            ShowPhotos();
        }

        private void OnImagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowPhotos();

        private void ShowPhotos()
        {
            _Photos.Children.Clear();
            if (ImagesBytes == null)
            {
                if (ImageBytes != null)
                    _Photos.Children.Add(new Label { Text = $"Photo ({ImageBytes.Length} bytes)" });
                return;
            }
            for (int i = 0; i < ImagesBytes.Count; i++)
            {
                var index = i;
                var delete = new Button { Text = $"Delete photo {i + 1}" };
                delete.Clicked += async (s, e) =>
                {
                    if (ConfirmDeletePhotoFunc == null || await ConfirmDeletePhotoFunc())
                        ImagesBytes.RemoveAt(index);
                };
                _Photos.Children.Add(new Label { Text = $"Photo {i + 1} ({ImagesBytes[i]?.Length ?? 0} bytes)" });
                _Photos.Children.Add(delete);
            }
        }
    }
}
