/*
 * Shows a training event's PDF material in English or Spanish and can request it by email. The
 * chosen language selects the event's FileName or SpanishFileName. That file is downloaded through
 * the data provider into one local preview path, and PdfFileToShow is set to the path for the
 * viewer. A change of SelectedLanguage reloads the PDF through OnPropertyChanged. When the
 * platform is known, the first language comes from a stored preference. The email command asks for
 * confirmation, calls the REST service, and routes to login when the service answers with the
 * invalid-UUID text.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SafetyTraining.Models;
using SafetyTraining.Services;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyTraining.ViewModels.Edit
{
    public class TrainingViewModel : BaseViewModel
    {
        #region Properties

        private readonly TrainingEvent _Meeting;
        private readonly IFileManager _FileManager;
        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;
        private readonly IVariables _Variables;

        /// <summary>
        /// The Value strings are compared with the stored preference and with the event's
        /// SecondLanguage in lower case.
        /// </summary>
        public ObservableCollection<RadioButtonListItem> Languages { get; } = new ObservableCollection<RadioButtonListItem>
        {
            new RadioButtonListItem { Value = "en", Label = "EN" },
            new RadioButtonListItem { Value = "es", Label = "ES" }
        };

        private RadioButtonListItem _SelectedLanguage;
        public RadioButtonListItem SelectedLanguage
        {
            get => _SelectedLanguage;
            set => SetProperty(ref _SelectedLanguage, value);
        }

        /// <summary>
        /// True only when the event has a Spanish file. Otherwise FileName is shown whatever
        /// language is selected.
        /// </summary>
        private bool _CanChooseLanguage;
        public bool CanChooseLanguage
        {
            get => _CanChooseLanguage;
            set => SetProperty(ref _CanChooseLanguage, value);
        }

        private string _PdfFileToShow;
        public string PdfFileToShow
        {
            get => _PdfFileToShow;
            set => SetProperty(ref _PdfFileToShow, value);
        }

        private bool _IsEmailShown;
        public bool IsEmailShown
        {
            get => _IsEmailShown;
            set => SetProperty(ref _IsEmailShown, value);
        }

        #endregion

        #region Commands

        public IAsyncCommand EmailMaterialCommand { get; }

        #endregion

        #region Constructors

        public TrainingViewModel(
            TrainingEvent meeting,
            IRoutingService routing,
            IVariables variables,
            IFileManager fileManager,
            IDialogService dialogService,
            IRestService restService)
            : base(routing, variables)
        {
            _Meeting = meeting;
            _FileManager = fileManager;
            _DialogService = dialogService;
            _RestService = restService;
            _Variables = variables;

            // On an unknown platform, the first entry (EN) is selected here. On other platforms
            // the choice waits for OnPageAppearing, which reads the stored preference.
            if (DeviceInfo.Platform == DevicePlatform.Unknown)
            {
                SelectedLanguage = Languages.First();
            }

            CanChooseLanguage = !string.IsNullOrWhiteSpace(_Meeting.SpanishFileName);

            EmailMaterialCommand = new AsyncCommand(EmailMaterial);

            // Evaluated once at construction. Later changes to AccountID or connectivity do not
            // update this value.
            IsEmailShown = this.Variables.AccountID < 100000 && IsOnline;

            // A plain property without change notification, set once here.
            LanguageColor = _Variables != null && _Variables.IsValvoToEHS ? Color.Blue : Color.Green;
        }

        public Color LanguageColor { get; set; }

        /// <summary>
        /// The override returns void, so a language change starts a PDF reload that the setter does
        /// not wait for. Busy stays shown until that reload finishes.
        /// </summary>
        protected override async void OnPropertyChanged(string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(SelectedLanguage))
            {
                using var busy = ShowBusyWhileExecuting();
                await SetPdfFileToShow();
            }
        }

        #endregion

        #region Overriden Methods

        protected override async Task OnPageAppearing()
        {
            if (DeviceInfo.Platform != DevicePlatform.Unknown)
            {
                // With no saved preference, or one that matches no Value in Languages, the lookup
                // gives null and EN is used.
                string PreferedLanguage = Preferences.Get("UserPreferedLanguage", null);
                var t = Languages.FirstOrDefault(x => x.Value == PreferedLanguage);

                if (t == null)
                {
                    t = Languages.First();
                }

                int index = Languages.IndexOf(t);

                // Setting the language also starts a reload through OnPropertyChanged when its
                // notification fires. The call below loads the file in any case.
                SelectedLanguage = Languages[index];
            }
            else
            {
                SelectedLanguage = Languages.First();
            }

            using var busy = ShowBusyWhileExecuting();
            await SetPdfFileToShow();
        }

        #endregion

        #region Private Helpers

        private async Task EmailMaterial()
        {
            using var busy = ShowBusyWhileExecuting();

            var emailConfirmed = await _DialogService.DisplayYesNoAlert(
                LocalizationResources.AppResources.TitleEmailTrainingMaterial,
                LocalizationResources.AppResources.EmailTrainingMaterialMsg + " " + Variables.UsersEmail + ".",
                LocalizationResources.AppResources.BtnEmail,
                LocalizationResources.AppResources.BtnCancel);

            if (!emailConfirmed)
            {
                return;
            }

            // The response is compared as raw text, and the expected text includes the surrounding
            // double quotes.
            string emailSent = await _RestService.EmailTrainingMaterial(_Meeting.TrainingEventId, Variables.UsersEmail);

            if (emailSent == "\"Invalid UUID\"")
            {
                // Only this exact text leads to login. Every other response leads to the
                // confirmation message.
                await Routing.NavigateTo("///login");
            }
            else
            {
                await _DialogService.DisplayAlert(string.Empty,
                    LocalizationResources.AppResources.RequestedTrainingMaterialMsg + " " + Variables.UsersEmail + ".",
                    LocalizationResources.AppResources.BtnOK);
            }
        }

        private async Task SetPdfFileToShow()
        {
            try
            {
                // Example: with a Spanish file and SecondLanguage "ES", selecting ES matches "es"
                // and gives SpanishFileName, while EN gives FileName. Without a Spanish file, the
                // first condition stops the check and FileName is used.
                string pdfUrl = CanChooseLanguage && SelectedLanguage?.Value == _Meeting.SecondLanguage.ToLower() ?
                    _Meeting?.SpanishFileName : _Meeting?.FileName;

                // Cleared before the download so the viewer drops the old document. Every language
                // reuses the same preview path, so the clear also makes the final assignment a
                // real change that raises a notification.
                PdfFileToShow = string.Empty;

                if (string.IsNullOrWhiteSpace(pdfUrl))
                {
                    return;
                }

                // One fixed file name is used, so each load overwrites the previous preview.
                string localPdfPath = _FileManager.CreatePdfFilePath("preview.pdf");

                // Any exception after the clear leaves PdfFileToShow empty, so the viewer is never
                // given the path while the download or write has failed.
                await TryToSavePdfLocally(pdfUrl, localPdfPath);

                PdfFileToShow = localPdfPath;
            }
            catch
            {
            }
        }

        private async Task TryToSavePdfLocally(string pdfUrl, string localPdfPath)
        {
            // The old file is deleted first; if the download then fails, no file remains and
            // the error is passed on so the caller does not publish the path.
            if (File.Exists(localPdfPath))
            {
                File.Delete(localPdfPath);
            }

            string downloadUrl = localPdfPath;

            // The event's stored file name or URL for the PDF is fetched with the same byte-fetch
            // call used for signature images.
            byte[] downloadedPdf = await DataProvider.GetPhotoBytes(pdfUrl);

            File.WriteAllBytes(downloadUrl, downloadedPdf);
        }

        #endregion
    }
}
