using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Sri.Xamarin.Pages;
using SafetyJSA.ViewModels.Photo;

namespace SafetyJSA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditPhotoPage : ContentPage
    {
        //
        //  Constructors
        //
        #region Constructors

        public AddEditPhotoPage()
        {
            //
            //  Create any wiring up of commands
            //
            StartEditingPhotoCommand = new AsyncCommand(StartEditingPhoto);


            // StartEditingPhotoCommand is assigned before InitializeComponent so the XAML tap
            // bindings, which reference this page by name, find the command already set.
            InitializeComponent();

            //
            //  Create our ImageEditPage for reuse
            //
            _EditorPage = CreateEditorPage();
        }

        #endregion


        //
        //  Commands
        //
        #region Commands

        public ICommand StartEditingPhotoCommand { get; }

        #endregion


        //
        //  Events
        //
        #region Events Handlers


        //
        //  persist our edits back onto the activity that is awaiting the results
        //
        void EditorPage_ImageEditorSave(object sender, ImageEditorSaveEventArgs e)
        {
            // If the editor gives no file, the original bytes are kept and the editor still
            // closes.
            if (File.Exists(e.Location))
            {
                // Assigning PhotoBytes replaces the original photo with the edited one on the view
                // model.
                this.VM.PhotoBytes = File.ReadAllBytes(e.Location);

                //
                //  its best if we clean up our temporary files
                //
                DeleteTemporaryFile(e.Location);
            }

            ClosePhotoEditor();
        }

        #endregion


        //
        //  Support Methods
        //
        #region Support Methods

        ImageEditorPage CreateEditorPage()
        {
            var editorPage = new ImageEditorPage();
            editorPage.ImageEditorSave += this.EditorPage_ImageEditorSave;

            return editorPage;
        }

        //
        //  when we close, we need to ensure we do it on the main thread so that UI is not corrupted
        //
        void ClosePhotoEditor()
        {
            this.Dispatcher.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await Navigation.PopAsync();
                }
                catch { }
            });
        }


        void DeleteTemporaryFile(string filePath)
        {
            // A missing file is a no-op; a failed delete is swallowed so a leftover temp file
            // never blocks closing the editor.
            if (File.Exists(filePath) == false) return;

            try
            {
                File.Delete(filePath);
            }
            catch { }
        }


        Task StartEditingPhoto()
        {
            var tcs = new TaskCompletionSource<object>();

            //
            //  these all have to be run on the main thread as we are altering the UI
            //
            this.Dispatcher.BeginInvokeOnMainThread(async () =>
            {
                var permissionStatus = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.StorageWrite>();
                if (permissionStatus != PermissionStatus.Granted)
                {
                    // The returned task faults on denial, so the error surfaces to whoever awaits
                    // the command; nothing is pushed and the page stays put.
                    tcs.SetException(new Exception("Write permission is required so we can save your edited images to your library."));
                    return;
                }

                try
                {
                    //
                    //  get the bytes into an image
                    //
                    var newStream = new MemoryStream(this.VM.PhotoBytes);
                     // The factory hands back the same MemoryStream every time it runs, so the
                     // image can be read from that stream only once; loading the source a second
                     // time would start at the stream's end.
                     var imgSource = ImageSource.FromStream(() => newStream);

                    //
                    //  set our editor back onto our page
                    //
                    _EditorPage.ImageSource = imgSource;

                    //
                    //  jump to our editor page
                    //
                    await Navigation.PushAsync(_EditorPage);

                    // Completes only after PushAsync returns, so awaiting the command waits until
                    // the editor is on screen.
                    tcs.SetResult(null);
                }
                catch(Exception ex)
                {
                    tcs.SetException(ex);
                }
            }); 

            return tcs.Task;
        }

        #endregion


        //
        //  Interface
        //
        #region Interface

        AddEditPhotoViewModel VM => this.BindingContext as AddEditPhotoViewModel;

        /// <summary>
        /// A single editor page, subscribed once in the constructor, so its save handler is never
        /// attached twice.
        /// </summary>
        ImageEditorPage _EditorPage;

        #endregion
    }
}
