/*
 * Shows the current job's photos through PhotosForDisplay and takes new ones through Photos, a
 * byte-array collection whose Add events trigger the save. OnPageAppearing hides the content
 * unless the user is signed in with a current job, then refreshes the header texts and the gallery
 * flag. It reloads when reloadPhotos is set or the current job has changed since the last load.
 * LoadPhotos builds Photo objects from getpictures JSON or from local jobpics rows. Each save of
 * added photos ends with a full reload, so the displayed list always comes from the server or
 * database, never from the added bytes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyReports.Resources;
using Splat;
using Xamarin.Forms;

namespace SafetyInspection.ViewModels
{
    /// <summary>
    /// The Photos tab: the current inspection's photos (getpictures online, the local jobpics rows
    /// offline); photos taken here are added unassigned; tapping one opens PhotoDetail.
    /// </summary>
    public class PhotoViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by the photo detail pages when the photos tab must load its list again.
        /// </summary>
        public static bool reloadPhotos = false;

        private readonly IVariables _Variables;
        private readonly IRestService _Service;
        private readonly IDialogService _DialogService;

        /// <summary>
        /// Raised while LoadPhotos clears and refills the collections so the change handler ignores
        /// those events.
        /// </summary>
        private bool _IsLoadingPhotos;
        /// <summary>
        /// The job whose photos are shown. It is set only after a successful load, so a failed load
        /// is retried on the next appearance, and it starts null so the first appearance with a job
        /// always loads.
        /// </summary>
        private string _LoadedJobId;
        private Photo _SelectedPhoto;
        private bool _MainStackIsVisible;
        private bool _PhotoIsVisible;
        private bool _AutoCropPhotos;
        private string _CurrentPhotoDescription = "";
        private string _PhotoPickerErrorMessage;
        private string _PhotosUsed = "";
        private string _Company, _Inspection, _InspectionDate, _Location, _SafetyScore;

        public PhotoViewModel() : base(null)
        {
            _Variables = Locator.Current.GetService<IVariables>();
            _Service = Locator.Current.GetService<IRestService>();
            _DialogService = Locator.Current.GetService<IDialogService>();
            // The handler is attached once; Photos is never replaced, so it stays attached.
            Photos = new ObservableCollection<byte[]>();
            Photos.CollectionChanged += Photos_CollectionChanged;
        }

        public ObservableCollection<byte[]> Photos { get; }
        public ObservableCollection<Photo> PhotosForDisplay { get; } = new ObservableCollection<Photo>();
        public int MaxNumberOfImages => 6;
        public int FontSizeToUse => _Variables.IsTablet() ? 20 : 14;

        public bool MainStackIsVisible { get => _MainStackIsVisible; set => SetProperty(ref _MainStackIsVisible, value); }
        public bool PhotoIsVisible { get => _PhotoIsVisible; set => SetProperty(ref _PhotoIsVisible, value); }
        public bool AutoCropPhotos { get => _AutoCropPhotos; set => SetProperty(ref _AutoCropPhotos, value); }
        public string CurrentPhotoDescription { get => _CurrentPhotoDescription; set => SetProperty(ref _CurrentPhotoDescription, value); }
        public string PhotoPickerErrorMessage { get => _PhotoPickerErrorMessage; set => SetProperty(ref _PhotoPickerErrorMessage, value); }
        public string PhotosUsed { get => _PhotosUsed; set => SetProperty(ref _PhotosUsed, value); }
        public string Company { get => _Company; set => SetProperty(ref _Company, value); }
        public string Inspection { get => _Inspection; set => SetProperty(ref _Inspection, value); }
        public string InspectionDate { get => _InspectionDate; set => SetProperty(ref _InspectionDate, value); }
        public string Location { get => _Location; set => SetProperty(ref _Location, value); }
        public string SafetyScore { get => _SafetyScore; set => SetProperty(ref _SafetyScore, value); }

        public Photo SelectedPhoto
        {
            get => _SelectedPhoto;
            set
            {
                // The photo is handed to the detail page through a static field. The selection is
                // then cleared and announced so the same photo can be tapped again. NavigateTo is
                // not awaited, so the setter returns before navigation finishes.
                if (SetProperty(ref _SelectedPhoto, value) && value != null)
                {
                    PhotoDetailViewModel.PassedSelectedItem = value;
                    _SelectedPhoto = null;
                    OnPropertyChanged(nameof(SelectedPhoto));
                    Routing.NavigateTo("PhotoDetail");
                }
            }
        }

        protected override async Task OnPageAppearing()
        {
            // A job counts only when Auth == 1 and CurrentJobId is neither null, "" nor "0".
            var hasJob = _Variables.Auth == 1 && !string.IsNullOrEmpty(_Variables.CurrentJobId) && _Variables.CurrentJobId != "0";
            MainStackIsVisible = hasJob;
            if (!hasJob)
            {
                return;
            }
            Company = _Variables.CurrentCompany;
            Inspection = _Variables.CurrentJobName;
            InspectionDate = _Variables.DueDate;
            Location = _Variables.CurrentLocation;
            SafetyScore = _Variables.CurrentJobScore;
            if (_Variables.JobStat == "online")
            {
                // The gallery flag is refreshed only online; offline keeps the last value, but
                // photos show offline regardless.
                _Variables.PhotoGalleryEnabled = await _Service.GetPhotoControlFlagAsync();
            }
            PhotoIsVisible = _Variables.PhotoGalleryEnabled || _Variables.JobStat == "offline";
            // Only an exact "Y" turns auto-crop on.
            AutoCropPhotos = _Variables.AutoCropPhotos == "Y";

            if (reloadPhotos || _LoadedJobId != _Variables.CurrentJobId)
            {
                reloadPhotos = false;
                await LoadPhotos();
            }
        }

        private async Task LoadPhotos()
        {
            IsBusy = true;
            var photos = new List<Photo>();
            try
            {
                if (_Variables.JobStat == "online")
                {
                    var parameters = new Dictionary<string, string>
                    {
                        ["uuid"] = _Variables.UUID,
                        ["userid"] = _Variables.Userid,
                        ["jobid"] = _Variables.CurrentJobId
                    };
                    var json = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getpictures", parameters);
                    var rows = string.IsNullOrWhiteSpace(json) ? new List<jobpics>() : JsonConvert.DeserializeObject<List<jobpics>>(json) ?? new List<jobpics>();
                    // Rows with del other than 0 are dropped. An online file is the server domain
                    // with the row's path p appended.
                    photos = rows.Where(r => r.del == 0).Select(r => ToPhoto(r, _Variables.GetServerDomain() + r.p)).ToList();
                }
                else
                {
                    // Offline, a photo's file is the local path stored in n, and only rows with
                    // del = 0 for the current job are read.
                    var rows = await App.Database.QueryJobPicsTable("SELECT r, j, u, d, p, n, f, s, del, ii FROM jobpics WHERE j = ? AND del = 0", _Variables.CurrentJobId);
                    photos = rows.Select(r => ToPhoto(r, r.n)).ToList();
                }
                _LoadedJobId = _Variables.CurrentJobId;
            }
            catch (Exception)
            {
                // After a failure the code below still runs with the empty list, so the tab shows
                // no photos.
                await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.PleaseRetryAgainMsg, AppResources.BtnOkay);
            }

            _IsLoadingPhotos = true;
            Photos.Clear();
            PhotosForDisplay.Clear();
            foreach (var photo in photos)
            {
                PhotosForDisplay.Add(photo);
            }
            _IsLoadingPhotos = false;
            IsBusy = false;
        }

        private static Photo ToPhoto(jobpics row, string file)
        {
            // Numeric ids become strings, both desc and displyName come from d, and c is always
            // "0".
            return new Photo
            {
                jobRecId = row.r.ToString(),
                desc = row.d,
                displyName = row.d,
                file = file,
                s = row.s.ToString(),
                ii = row.ii.ToString(),
                c = "0"
            };
        }

        /// <summary>
        /// A photo taken on this tab is saved unassigned (subcategory 0): sent to the server when
        /// online, written to a file and a jobpics row (flagged f = 'Y' for the sync) when offline.
        /// </summary>
        private async void Photos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Skipped while loading, for any action other than Add (such as Clear or Remove), or
            // when there are no new items.
            if (_IsLoadingPhotos || e.Action != NotifyCollectionChangedAction.Add || e.NewItems == null)
            {
                return;
            }
            IsBusy = true;
            try
            {
                foreach (byte[] bytes in e.NewItems.Cast<byte[]>())
                {
                    if (_Variables.JobStat == "online")
                    {
                        // A refusal carries its text between "!" and "*" (the free version's photo quota).
                        var reply = await _Service.UpdatePhotoAsync(_Variables.CurrentJobId, "0", "0", CurrentPhotoDescription, bytes, "0");
                        // For example, the reply "OK!Limit reached*" gives start 2 and end 16, so
                        // the alert shows Substring(3, 13), which is "Limit reached".
                        int start = reply.IndexOf("!"), end = reply.IndexOf("*");
                        if (start > -1 && end > start)
                        {
                            await _DialogService.DisplayAlert(AppResources.UpgradeFullVersionTitle + "?", reply.Substring(start + 1, end - start - 1), AppResources.BtnOkay);
                        }
                    }
                    else
                    {
                        // Local ids are negative and go below the lowest r in the table. A minimum
                        // of -3 gives Math.Min(-1, -5) = -5, and a minimum of 10 gives -1.
                        var min = await App.Database.QueryJobPicsTable("SELECT MIN(r) AS r FROM jobpics");
                        var picId = Math.Min(-1, min[0].r - 2);
                        // For id -5 the file is "new_5.jpg" appended directly to GetFolderPath, so
                        // that path must already end with a separator.
                        var path = _Variables.GetFolderPath() + "new_" + Math.Abs(picId) + ".jpg";
                        File.WriteAllBytes(path, bytes);
                        // The row is stored with p 'na', f 'Y', subcategory s 0, del 0 and ii 0,
                        // using the local file path as n.
                        await App.Database.Execute("INSERT INTO jobpics(r, j, u, d, p, n, f, s, del, ii) VALUES(?, ?, ?, ?, 'na', ?, 'Y', 0, 0, 0)",
                            picId, _Variables.CurrentJobId, _Variables.Userid, CurrentPhotoDescription ?? "", path);
                    }
                }
                // Cleared only after every added photo is processed, so after an error the
                // description is still there for a retry.
                CurrentPhotoDescription = "";
            }
            catch (Exception)
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.PhotoUploadErrorTitle, AppResources.BtnOkay);
            }
            // The reload runs after both success and failure, so the list always reflects what the
            // server or database holds.
            IsBusy = false;
            await LoadPhotos();
        }
    }
}
