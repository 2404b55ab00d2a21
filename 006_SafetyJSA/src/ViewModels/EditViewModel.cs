/*
 * Coordinates the edit screen for one topic. It reads the topic id and the new-topic flag from the
 * navigation query, loads the topic once, and hands it to five child view models: training, email,
 * users, signatures and photos. The children are built with the same routing, variables and
 * services, and busy state set here is copied to each of them. The screen also offers an online
 * preview that opens a server URL, and an offline PDF export built from the training child's lists
 * and the users child's checked users.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Sri.Xamarin.Services;

using SafetyJSA.Converters;
using SafetyJSA.LocalizationResources;
using SafetyJSA.Models;
using SafetyJSA.Services;

using Splat;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SafetyJSA.ViewModels
{
    /// <summary>
    /// The Shell query parameters "id" and "isnew" fill TopicIdPassed and IsNewPassed. The list
    /// screen navigates here with isnew=false.
    /// </summary>
    [QueryProperty("TopicIdPassed", "id")]
    [QueryProperty("IsNewPassed", "isnew")]
    public class EditViewModel : BaseViewModel
    {
        #region Private Members

        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;
        private readonly IHtmlToPdfService _HtmlToPdfService;

        private int _TopicIdPassed;
        private bool _IsNewPassed;

        #endregion

        #region Properties

        public Topic Topic { get; set; }
        public EditTrainingViewModel TrainingViewModel { get; }
        public EditEmailViewModel EmailViewModel { get; }
        public EditUsersViewModel UsersViewModel { get; }
        public EditSignaturesViewModel SignaturesViewModel { get; }
        public EditPhotoViewModel PhotoViewModel { get; }
        public int TopicIdPassed
        {
            get { return _TopicIdPassed; }
            set { SetProperty(ref _TopicIdPassed, value); }
        }
        public bool IsNewPassed
        {
            get { return _IsNewPassed; }
            set { SetProperty(ref _IsNewPassed, value); }
        }

        #endregion

        #region Commands

        public IAsyncCommand PreviewCommand { get; }
        public IAsyncCommand GeneratePdfCommand { get; }

        #endregion

        #region Constructor

        public EditViewModel(IRoutingService routing, IVariables variables, IDialogService dialogService, IRestService restService, IHtmlToPdfService htmlToPdfService)
            : base(routing, variables)
        {
            PreviewCommand = new AsyncCommand(Preview, CanPreview);
            GeneratePdfCommand = new AsyncCommand(GeneratePdf, CanGeneratePdf);

            // Services are resolved before the children are built, so every child gets the same
            // instances.
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _HtmlToPdfService = htmlToPdfService ?? Locator.Current.GetService<IHtmlToPdfService>();

            TrainingViewModel = new EditTrainingViewModel(Routing, Variables, _DialogService, _HtmlToPdfService);
            EmailViewModel = new EditEmailViewModel(Routing, Variables, _DialogService, _RestService);
            UsersViewModel = new EditUsersViewModel(Routing, Variables, _DialogService, _RestService);
            // After a successful user save, the signatures child is asked to reload.
            UsersViewModel.UsersSaved += UsersViewModel_UsersSaved;
            SignaturesViewModel = new EditSignaturesViewModel(Routing, Variables, _RestService, _DialogService);
            PhotoViewModel = new EditPhotoViewModel(Routing, Variables, _RestService, _DialogService);
        }

        #endregion

        #region Methods

        protected override async Task OnPageAppearing()
        {
            using (ShowBusyWhileExecuting())
            {
                // This is captured before LoadTopic sets Topic, so the details panel is set only
                // on the first appearance, and later returns keep whatever the user chose.
                var wasPreviouslyLoaded = ((Topic != null));

                await LoadTopic();
                TrainingViewModel.PageAppearingCommand.Execute(null);
                if (!wasPreviouslyLoaded)
                {
                    // An existing topic (isnew=false) opens with details expanded, and a new one
                    // opens collapsed.
                    TrainingViewModel.IsDetailsExpanded = !IsNewPassed;
                }

                // Child commands run after LoadTopic, so each child already has Topic. Execute
                // returns without waiting, so child loads can still be running when this busy
                // scope closes.
                EmailViewModel.PageAppearingCommand.Execute(null);
                UsersViewModel.PageAppearingCommand.Execute(null);
                SignaturesViewModel.PageAppearingCommand.Execute(null);
                PhotoViewModel.PageAppearingCommand.Execute(null);
            }
        }

        #endregion
        #region Extra Methods

        public EditViewModel()
            : this(null, null, null, null, null)
        {

        }

        #endregion

        #region Private Methods

        private bool CanPreview()
        {
            // Preview needs a loaded topic with a positive id and a network connection.
            return ((Topic != null) && (Topic.TopicId > 0) && IsOnline);
        }

        private async Task Preview()
        {
            // The id is checked again at run time, and a non-positive id shows an explanatory
            // alert instead of calling the service.
            if (Topic.TopicId <= 0)
            {
                await _DialogService.DisplayAlert(
                    AppResources.TitlePreviewPDF,
                    AppResources.MsgPreviewPDF,
                    AppResources.BtnOK);

                return;
            }

            using (ShowBusyWhileExecuting())
            {
                var previewUrl = await TryToGetPreviewUrlFromRestService();

                // A failed or blank URL lookup ends quietly, with no alert.
                if (!string.IsNullOrWhiteSpace(previewUrl))
                {
                    await _DialogService.OpenUrl(previewUrl);
                }
            }
        }

        private bool CanGeneratePdf()
        {
            // Local PDF export is offered only offline, and only while no local PDF is showing.
            return (!IsOnline && !TrainingViewModel.IsLocalPdfVisible);
        }

        private async Task GeneratePdf()
        {
            if (Topic == null)
            {
                return;
            }

            using (ShowBusyWhileExecuting())
            {
                var htmlConverter = new TopicToHtmlConverter(Variables);
                // Only users whose row is checked in the users child go into the HTML, and a
                // missing UserList is treated as empty. Rows are matched to records by comparing
                // Value with UserId as text.
                string html = htmlConverter.Convert(
                    Topic,
                    TrainingViewModel.Tasks.ToList(),
                    TrainingViewModel.PPE.ToList(),
                    TrainingViewModel.Trainings.ToList(),
                    TrainingViewModel.Chemicals.ToList(),
                    TrainingViewModel.Photos.ToList(),
                    (UsersViewModel.UserList ?? new System.Collections.Generic.List<JSAUser>()).Where(x => UsersViewModel.Users.Any(z => z.IsChecked && z.Value == x.UserId.ToString())).ToList());

                IFileManager fileManager = Locator.Current.GetService<IFileManager>();
                // For topic id 42 the file is named JSA-42.pdf, so exporting the same topic again
                // reuses that name.
                string pdfFilePath = fileManager.CreatePdfFilePath($"JSA-{Topic.TopicId}.pdf");
                HtmlToPdfOptions options = new HtmlToPdfOptions
                {
                    Html = html,
                    PdfFilePath = pdfFilePath
                };

                if (await _HtmlToPdfService.Convert(options) == HtmlToPdfResult.Failure)
                {
                    await _DialogService.DisplayAlert(
                        AppResources.TitleErrorGeneratePDF,
                        string.Empty,
                        AppResources.BtnOK);

                    return;
                }

                // These are set only on success. On failure the alert is shown and the training
                // child's PDF state stays as it was.
                TrainingViewModel.IsLocalPdfVisible = true;
                TrainingViewModel.LocalPdfFilePath = pdfFilePath;
            }
        }

        private async Task LoadTopic()
        {
            // The topic is fetched once. If the fetch failed, Topic stays null and the next
            // appearance retries.
            if (Topic != null)
            {
                return;
            }

            Topic = await TryToGetTopicFromDataProvider();
            // Every child gets the same Topic reference, including null after a failed fetch.
            EmailViewModel.Topic = Topic;
            TrainingViewModel.Topic = Topic;
            UsersViewModel.Topic = Topic;
            SignaturesViewModel.Topic = Topic;
            PhotoViewModel.Topic = Topic;

            // A newly loaded topic can change CanPreview and the email command's state, so both
            // are re-evaluated on the main thread.
            CheckIfCommandsCanExecute();
        }

        /// <summary>
        /// Whenever this screen's busy state is set, all five children receive the same value.
        /// </summary>
        protected override void SetIsBusy(bool newValue)
        {
            base.SetIsBusy(newValue);

            EmailViewModel.IsBusy = newValue;
            TrainingViewModel.IsBusy = newValue;
            UsersViewModel.IsBusy = newValue;
            SignaturesViewModel.IsBusy = newValue;
            PhotoViewModel.IsBusy = newValue;
        }

        private void UsersViewModel_UsersSaved(object sender, EventArgs e)
        {
            SignaturesViewModel.PageAppearingCommand.Execute(null);
        }

        private async Task<Topic> TryToGetTopicFromDataProvider()
        {
            try
            {
                // Any exception becomes null, which LoadTopic passes on to the children.
                return await DataProvider.GetTopic(TopicIdPassed);
            }
            catch
            {
                return null;
            }
        }

        private async Task<string> TryToGetPreviewUrlFromRestService()
        {
            try
            {
                // The training child's Name is sent along with the id. Any exception becomes null,
                // which Preview ignores.
                return await _RestService.GetPreviewUrl(Topic.TopicId, TrainingViewModel.Name);
            }
            catch
            {
                return null;
            }
        }

        private void CheckIfCommandsCanExecute()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                PreviewCommand.RaiseCanExecuteChanged();
                EmailViewModel.EmailCommand.RaiseCanExecuteChanged();
            });
        }

        #endregion
    }
}
