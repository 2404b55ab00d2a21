/*
 * Shows one inspection photo chosen elsewhere and lets the user change its description and image,
 * delete it, or leave without saving. On first appearance it loads the photo bytes, from the REST
 * service when the job status is "online" and from the local file path otherwise, and builds an
 * image source from them. Opening the editor hands the bytes over through CurrentImage2, and the
 * property-change override copies them back into CurrentImage and marks the image as edited.
 * Update and delete each branch on the same online flag: online paths call the REST service or
 * server endpoints, while offline paths queue SQL statements for App.Database. Every path that
 * navigates back first sets the static reloadPhotos flags on two other view models.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using SafetyInspection.Views;
using SafetyReports.Resources;
using Splat;
using Xamarin.Forms;

namespace SafetyInspection.ViewModels
{
    /// <summary>
    /// The selected photo must be placed in PassedSelectedItem before the page appears, because
    /// OnPageAppearing reads its members without a null check.
    /// </summary>
    public class InspectSubCatPhotoDetailViewModel : BaseViewModel
    {
        private readonly IRestService _Service;
        private readonly IRoutingService _Routing;
        private readonly IVariables _Variables;
        private readonly IDialogService _DialogService;
        /// <summary>
        /// Becomes true only after a load that produced bytes. It stops later appearances from
        /// reloading and keeps OnPropertyChanged inactive while the first CurrentImage is assigned,
        /// so that assignment does not count as an edit.
        /// </summary>
        bool _initialLoad;


        private byte[] _CurrentImage;
        /// <summary>
        /// Bytes exchanged with the editor. A change to this property is copied into CurrentImage
        /// by OnPropertyChanged.
        /// </summary>
        private byte[] _CurrentImage2;
        private bool _MainStackIsVisible = true;
        private bool _IsTablet = true;
        /// <summary>
        /// Decides whether saving also uploads or writes the image. Nothing in this class sets it
        /// back to false.
        /// </summary>
        private bool ImageEdited = false;
        private ImageSource _InspPhotoFile = "";
        private string _PhotoDesc = "";
        private bool _EditPhotoIsVisible = false;
        private bool _IsUpdateEnabled = true;
        /// <summary>
        /// Static, so every instance shares it, and whichever caller set it last decides the photo
        /// that is shown, updated or deleted.
        /// </summary>
        public static Photo PassedSelectedItem { get; set; }

        public bool MainStackIsVisible
        {
            get { return _MainStackIsVisible; }
            set { SetProperty(ref _MainStackIsVisible, value); }
        }

        public bool IsTablet
        {
            get { return _IsTablet; }
            set { SetProperty(ref _IsTablet, value); }
        }

        public byte[] CurrentImage
        {
            get { return _CurrentImage; }
            set { SetProperty(ref _CurrentImage, value); }
        }

        public byte[] CurrentImage2
        {
            get { return _CurrentImage2; }
            set { SetProperty(ref _CurrentImage2, value); }
        }

        public ImageSource InspPhotoFile
        {
            get { return _InspPhotoFile; }
            set { SetProperty(ref _InspPhotoFile, value); }
        }

        public string PhotoDesc
        {
            get { return _PhotoDesc; }
            set { SetProperty(ref _PhotoDesc, value); }
        }

        public Command EditPhotoCommand { get; }

        public Command UpdateCommand { get; }

        public Command DeleteCommand { get; }

        public Command CancelInspectionCommand { get; }

        public bool EditPhotoIsVisible
        {
            get { return _EditPhotoIsVisible; }
            set { SetProperty(ref _EditPhotoIsVisible, value); }
        }

        public bool IsUpdateEnabled
        {
            get { return _IsUpdateEnabled; }
            set { SetProperty(ref _IsUpdateEnabled, value); }
        }

        /// <summary>
        /// A null argument falls back to the Splat locator. The variables and dialog services
        /// always come from the locator.
        /// </summary>
        public InspectSubCatPhotoDetailViewModel(IRestService service, IRoutingService routing) : base(routing)
        {
            _Service = service ?? Locator.Current.GetService<IRestService>();
            _Routing = routing ?? Locator.Current.GetService<IRoutingService>();

            _Variables = Locator.Current.GetService<IVariables>();
            _DialogService = Locator.Current.GetService<IDialogService>();

            EditPhotoCommand = new Command(async () => await EditPhoto());

            UpdateCommand = new Command(async () => await UpdatePhotoDesc());

            DeleteCommand = new Command(async () => await DeleteInspectionPhoto());

            CancelInspectionCommand = new Command(async () => await CancelInspection());
        }

        /// <summary>
        /// Passes two nulls, so both services are resolved through the locator.
        /// </summary>
        public InspectSubCatPhotoDetailViewModel() : this(null, null) {}

        protected override async Task OnPageAppearing()
        {
            if (!_initialLoad)
            {
                IsBusy = true;

                // Photo bytes are cached on the shared Photo object, so the fetch or file read
                // happens only while PhotoBytes is still null.
                PhotoDesc = InspectSubCatPhotoDetailViewModel.PassedSelectedItem.desc;

                if (_Variables.JobStat == "online")
                {
                    if (InspectSubCatPhotoDetailViewModel.PassedSelectedItem.PhotoBytes == null)
                    {
                        // TryToGetByteArray returns null after showing an alert. Storing that null
                        // keeps the cache empty, so the next appearance tries again.
                        InspectSubCatPhotoDetailViewModel.PassedSelectedItem.PhotoBytes = await TryToGetByteArray();
                    }
                    CurrentImage = InspectSubCatPhotoDetailViewModel.PassedSelectedItem.PhotoBytes;
                }
                else
                {
                    if (InspectSubCatPhotoDetailViewModel.PassedSelectedItem.PhotoBytes == null)
                    {
                        // Offline, the same file member is treated as a local path rather than a
                        // server location.
                        InspectSubCatPhotoDetailViewModel.PassedSelectedItem.PhotoBytes = File.ReadAllBytes(InspectSubCatPhotoDetailViewModel.PassedSelectedItem.file);
                    }
                    CurrentImage = InspectSubCatPhotoDetailViewModel.PassedSelectedItem.PhotoBytes;
                }

                if(_Variables.IsTablet())
                {
                    IsTablet = true;
                }
                else
                {
                    IsTablet = false;
                }
                // Returning here leaves _initialLoad false, so the load runs again the next time
                // the page appears.
                if (CurrentImage == null)
                {
                    IsBusy = false;
                    return;
                }
                // The lambda returns a new stream over the same bytes on every call.
                var imageBytes = CurrentImage;
                // Capturing the array in a local keeps this source tied to these bytes even after
                // CurrentImage is reassigned.
                InspPhotoFile = ImageSource.FromStream(() => new MemoryStream(imageBytes));
                _initialLoad = true;

                IsBusy = false;
            }
        }
        /// <summary>
        /// Runs for every property change on this object, but only after the first load. The
        /// CurrentImage2 branch assigns CurrentImage, which re-enters this method under
        /// "CurrentImage". It then rebuilds the displayed image and brings back the main layout.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (_initialLoad)
            {
                if (propertyName == "CurrentImage")
                {
                    ImageEdited = true;
                }
                else if (propertyName == "CurrentImage2")
                {
                    ImageEdited = true;
                    CurrentImage = CurrentImage2;
                    var imageBytes = CurrentImage2;
                    InspPhotoFile = ImageSource.FromStream(() => new MemoryStream(imageBytes));
                    MainStackIsVisible = true;
                    EditPhotoIsVisible = false;
                }
            }
        }
        /// <summary>
        /// While the editor is open, the back button closes it without asking. Otherwise it goes to
        /// the cancel confirmation.
        /// </summary>
        protected override Task OnBackButton(object source)
        {
            if (this.EditPhotoIsVisible)
            {
                return this.CancelEditPhoto();
            }
            return this.CancelInspection();
        }

        private async Task EditPhoto()
        {

            // This assignment can trigger the CurrentImage2 branch of OnPropertyChanged, which
            // shows the main layout. The two visibility lines therefore come after it so they win.
            CurrentImage2 = CurrentImage;
            EditPhotoIsVisible = true;
            MainStackIsVisible = false;
        }

        /// <summary>
        /// Only swaps the layouts back. It does not undo any bytes already assigned to
        /// CurrentImage2.
        /// </summary>
        private async Task CancelEditPhoto()
        {

            EditPhotoIsVisible = false;
            MainStackIsVisible = true;
        }
        /// <summary>
        /// Disables Update for the whole save. Online, the description is posted first and the
        /// image afterwards. Offline, every change is queued as SQL and run in one ExecuteTrans
        /// call.
        /// </summary>
        private async Task UpdatePhotoDesc()
        {
            IsUpdateEnabled = false;
            IsBusy = true;

            if (_Variables.JobStat == "online")
            {
                await TryToUpdatePicture();
                await UpdatePhotoFile();
            }
            else
            {
                ArrayList p = new ArrayList();
                p.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                // Single quotes in the description are doubled, so it stays inside its SQL string
                // literal.
                p.Add("UPDATE jobpics SET d = '" + PhotoDesc.Replace("'", "''") + "' WHERE r =" + SqlTextLiteral(InspectSubCatPhotoDetailViewModel.PassedSelectedItem.jobRecId));

                if (ImageEdited)
                {
                    // If new_0.jpg exists, the first loop pass rebuilds the same name with i = 0.
                    // It then tries new_1.jpg, new_2.jpg and so on, stopping at the first name not
                    // found on disk.
                    var Filepath = _Variables.GetFolderPath() + "new_0.jpg";
                    int i = 0;
                    while (File.Exists(Filepath))
                    {
                        Filepath = _Variables.GetFolderPath() + "new_" + i.ToString() + ".jpg";
                        i += 1;
                    }

                    // The file name is appended directly to GetFolderPath, so that path has to end
                    // with a separator.
                    File.WriteAllBytes(Filepath, CurrentImage);

                    p.Add("UPDATE jobpics SET n = '" + Filepath.Replace("'", "''") + "' WHERE r =" + SqlTextLiteral(InspectSubCatPhotoDetailViewModel.PassedSelectedItem.jobRecId));
                }

                if (p.Count > 0)
                {
                    await App.Database.ExecuteTrans(p);
                    p = new ArrayList();
                }

                InspectSubCatDetailViewModel.reloadPhotos = true;
                InspectObservationViewModel.reloadPhotos = true;
                IsBusy = false;
                await Routing.GoBack();
            }
        }

        /// <summary>
        /// Without an image edit, it only navigates back, because the description was already
        /// posted by TryToUpdatePicture. With an edit, it uploads and leaves only on a reply of
        /// "ok" in any letter case.
        /// </summary>
        private async Task UpdatePhotoFile()
        {
            if (ImageEdited)
            {
                string response = "";

                // On an exception, the helper shows its own alert and returns an empty string.
                // That fails the "ok" test and contains no markers, so no further alert follows.
                response = await TryToUpdatePhoto(response);

                if (response.ToLower() == "ok")
                {
                    InspectSubCatDetailViewModel.reloadPhotos = true;
                    InspectObservationViewModel.reloadPhotos = true;
                    IsBusy = false;
                    await Routing.GoBack();
                }
                else
                {
                    IsBusy = false;
                    // Failure keeps the user on the page and re-enables Update so the save can be
                    // retried.
                    IsUpdateEnabled = true;
                    //If Command has a message saying that the user needs to upgrade display the error
                    int i = response.IndexOf("!");
                    // The upgrade text lies between "!" and "*". For "Error!Upgrade to continue*",
                    // i = 5 and n = 25, so Substring(6, 19) gives "Upgrade to continue". Math.Max
                    // keeps the length at 0 when "*" comes first.
                    int n = response.IndexOf("*");

                    if (i > -1 && n > -1)
                    {
                        var t = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.UpgradeFullVersionTitle + "?", response.Substring(i + 1, Math.Max(0, n - i - 1)), AppResources.BtnUpgrade, AppResources.BtnCancel);

                        if (t)
                        {
                            // Pushes the upgrade page on the main page's navigation stack directly
                            // rather than through Routing.
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new InAppUpgradePage());
                        }
                    }
                }
            }
            else
            {
                InspectSubCatDetailViewModel.reloadPhotos = true;
                InspectObservationViewModel.reloadPhotos = true;
                IsBusy = false;
                await Routing.GoBack();
            }
        }

        /// <summary>
        /// Asks for confirmation before doing anything. Declining leaves every state unchanged.
        /// </summary>
        private async Task DeleteInspectionPhoto()
        {
            var result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.DeletePhotoConfirmTitle, AppResources.DeletePhotoConfirmMsg, AppResources.BtnDeletePhoto, AppResources.BtnCancel);

            if (result)
            {
                IsBusy = true;

                if (_Variables.JobStat == "online")
                {
                    var values = new Dictionary<string, string>
                    {
                        { "userid", _Variables.Userid },
                        { "uuid",  _Variables.UUID },
                        { "picRecId", InspectSubCatPhotoDetailViewModel.PassedSelectedItem.jobRecId}
                    };

                    HttpResponseMessage response = await TryToDeletePicture(values);

                    // A null response means the post threw and an alert was already shown, so the
                    // method just clears the busy state and stays on the page.
                    if (response == null)
                    {
                        IsBusy = false;
                        return;
                    }

                    var jsonString = await TryToGetJsonString(response);
                    // An empty string is the only result that keeps the user on the page.
                    if (jsonString != "")
                    {
                        InspectSubCatDetailViewModel.reloadPhotos = true;
                        InspectObservationViewModel.reloadPhotos = true;
                        IsBusy = false;
                        await Routing.GoBack();
                    }
                }
                else
                {
                    ArrayList p = new ArrayList();
                    p.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                    // Offline deletion sets del to 1 on the row instead of removing it.
                    p.Add("UPDATE jobpics SET del = 1 WHERE r = " + SqlTextLiteral(InspectSubCatPhotoDetailViewModel.PassedSelectedItem.jobRecId));

                    if (p.Count > 0)
                    {
                        await App.Database.ExecuteTrans(p);
                        p = new ArrayList();
                    }

                    InspectSubCatDetailViewModel.reloadPhotos = true;
                    InspectObservationViewModel.reloadPhotos = true;
                    IsBusy = false;
                    await Routing.GoBack();
                }
            }
        }

        /// <summary>
        /// A confirmed cancel saves nothing. It clears _initialLoad so that the next appearance of
        /// this instance loads the photo again.
        /// </summary>
        private async Task CancelInspection()
        {
            var result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.BtnCancelQuest, AppResources.BtnOkay, AppResources.BtnNo);

            if (result)
            {
                _initialLoad = false;
                InspectSubCatDetailViewModel.reloadPhotos = true;
                InspectObservationViewModel.reloadPhotos = true;
                IsBusy = false;
                await Routing.GoBack();
            }
        }

        /// <summary>
        /// Posts the description as form fields to updatePicture. An exception shows an alert but
        /// is not rethrown, so UpdatePhotoDesc goes on to UpdatePhotoFile either way.
        /// </summary>
        private async Task TryToUpdatePicture()
        {
            try
            {
                var values = new Dictionary<string, string>
                {
                    { "userid", _Variables.Userid },
                    { "uuid",  _Variables.UUID },
                    { "picRecId", InspectSubCatPhotoDetailViewModel.PassedSelectedItem.jobRecId},
                    { "desc", PhotoDesc }
                };

                using (var httpClient = new HttpClient())
                {
                    var response = await httpClient.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/updatePicture", new FormUrlEncodedContent(values));
                }
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.UpdatePictureErrorMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// The incoming response argument is overwritten by the service result. On failure, the
        /// method returns string.Empty rather than null.
        /// </summary>
        private async Task<string> TryToUpdatePhoto(string response)
        {
            try
            {
                // The s and ii members of the selected photo are passed through as they stand.
                response = await _Service.UpdatePhotoAsync(_Variables.CurrentJobId, InspectSubCatPhotoDetailViewModel.PassedSelectedItem.s, InspectSubCatPhotoDetailViewModel.PassedSelectedItem.jobRecId, PhotoDesc, CurrentImage, InspectSubCatPhotoDetailViewModel.PassedSelectedItem.ii);
                
                return response;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.UpdatePhotoSubCatViewErrorMsg, AppResources.BtnOkay);
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns null after showing an alert when the post throws, which DeleteInspectionPhoto
        /// treats as a stop.
        /// </summary>
        private async Task<HttpResponseMessage> TryToDeletePicture(Dictionary<string, string> parameters)
        {
            try
            {
                var content = new FormUrlEncodedContent(parameters);
                return await _Service.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/deletePicture", content);
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.DeletePictureErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }

        private async Task<string> TryToGetJsonString(HttpResponseMessage response)
        {
            try
            {
                var jsonTmp = await _Service.GetJsonString(response);
                // Removes CRLF pairs, double quotes and "/g" sequences from the body. An exception
                // while reading gives null.
                return jsonTmp.Replace("\r\n", "").Replace("\"", "").Replace("/g", "");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps the value in single quotes and doubles any inside it, so it's becomes 'it''s'. A
        /// null value throws.
        /// </summary>
        private static string SqlTextLiteral(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Online, the photo's file member is treated as the server location for the download.
        /// </summary>
        private async Task<byte[]> TryToGetByteArray()
        {
            try
            {
                return await _Service.GetByteArrayAsync(InspectSubCatPhotoDetailViewModel.PassedSelectedItem.file);
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.ByteArrayPhotoErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }
    }
}
