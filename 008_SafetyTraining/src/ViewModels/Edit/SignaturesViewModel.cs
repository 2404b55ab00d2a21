/*
 * Lists the signatures recorded for one training event and lets the user edit one of them at a
 * time. Selecting an entry loads its stored image bytes and routes to the single-signature page,
 * passing this same view model. Save and delete go through the data provider and then go back.
 * IsSignatureSaved tracks whether the shown bytes are the stored ones: new bytes clear it, and
 * each change to the flag re-evaluates the Save and Delete commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SafetyTraining.Models;
using SafetyTraining.Services;
using Sri.Xamarin.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SafetyTraining.ViewModels.Edit
{
    public class SignaturesViewModel : BaseViewModel
    {
        #region Properties

        private readonly TrainingEvent _Meeting;
        private readonly IDialogService _DialogService;

        public ObservableCollection<EventUser> Signatures { get; } = [];

        private EventUser _SelectedSignature;
        public EventUser SelectedSignature
        {
            get => _SelectedSignature;
            set => SetProperty(ref _SelectedSignature, value);
        }

        /// <summary>
        /// Holds the image bytes of the selected signature. It is null when no file is stored or
        /// the load failed, and null disables both Save and Delete.
        /// </summary>
        private byte[] _SelectedSignatureBytes;
        public byte[] SelectedSignatureBytes
        {
            get => _SelectedSignatureBytes;
            set => SetProperty(ref _SelectedSignatureBytes, value);
        }

        /// <summary>
        /// True while the bytes shown are the stored ones. Save needs this flag false, and Delete
        /// needs it true.
        /// </summary>
        private bool _IsSignatureSaved;
        public bool IsSignatureSaved
        {
            get => _IsSignatureSaved;
            set => SetProperty(ref _IsSignatureSaved, value);
        }

        #endregion

        #region Commands

        public IAsyncCommand<EventUser> SelectSignatureCommand { get; }

        public IAsyncCommand SaveSignatureCommand { get; }

        public IAsyncCommand DeleteSignatureCommand { get; }

        #endregion

        #region Constructors

        public SignaturesViewModel(
            TrainingEvent meeting,
            IRoutingService routing,
            IVariables variables,
            IDialogService dialogService) : base(routing, variables)
        {
            _Meeting = meeting;
            _DialogService = dialogService;

            SelectSignatureCommand = new AsyncCommand<EventUser>(SelectSignature);
            SaveSignatureCommand = new AsyncCommand(SaveSignature, CanSaveSignature);
            DeleteSignatureCommand = new AsyncCommand(DeleteSignature, CanDeleteSignature);
        }

        /// <summary>
        /// These checks chain together. New bytes clear IsSignatureSaved, and when that flag's
        /// notification fires, both commands are re-queried. So replacing the image enables Save
        /// and disables Delete.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(SelectedSignatureBytes))
            {
                IsSignatureSaved = false;
            }

            if (propertyName == nameof(IsSignatureSaved))
            {
                EvaluateIfCommandsCanExecute();
            }
        }

        #endregion

        #region Overriden Methods

        protected override async Task OnPageAppearing()
        {
            await LoadSignatures();
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// The list is cleared first so that reappearing does not duplicate rows. A failed or empty
        /// load leaves it empty.
        /// </summary>
        private async Task LoadSignatures()
        {
            Signatures.Clear();

            var signatures = await TryToGetSignaturesFromDataProvider();
            if (signatures == null || signatures.Count == 0)
            {
                return;
            }
            signatures.ForEach(x => Signatures.Add(x));
        }

        private async Task<List<EventUser>> TryToGetSignaturesFromDataProvider()
        {
            try
            {
                return await DataProvider.GetSignatures(_Meeting.TrainingEventId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private async Task SelectSignature(EventUser user)
        {
            SelectedSignature = user;
            // Assigning the bytes runs OnPropertyChanged, which clears IsSignatureSaved. That is
            // why the flag is set back to true after each assignment of the bytes.
            SelectedSignatureBytes = null;
            IsSignatureSaved = true;

            if (!string.IsNullOrWhiteSpace(SelectedSignature.SignatureFile))
            {
                // Loading the bytes clears the flag again through OnPropertyChanged. Setting it
                // true afterwards marks the stored image as saved, so Delete is enabled and Save
                // is not until the bytes change.
                SelectedSignatureBytes = await TryToGetBytesFromDataProvider();
                IsSignatureSaved = true;
            }

            // Navigation happens even when the user has no stored file, in which case
            // SelectedSignatureBytes stays null.
            await Routing.EditSingleSignature(this);
        }

        /// <summary>
        /// Example: a newly set image (bytes present, flag cleared) gives true. A just-loaded
        /// stored image, whose flag is set true, gives false.
        /// </summary>
        private bool CanSaveSignature() => !IsSignatureSaved && SelectedSignatureBytes != null;

        private async Task SaveSignature()
        {
            using var busy = ShowBusyWhileExecuting();

            var saved = await TryToSaveSignatureInDataProvider();
            if (!saved)
            {
                await _DialogService.DisplayAlert(LocalizationResources.AppResources.TitleErrorSavingSignature, string.Empty, LocalizationResources.AppResources.BtnOK);
                return;
            }

            // The page is left first, and the success alert is awaited after that navigation.
            await Routing.GoBack();
            await _DialogService.DisplayAlert(LocalizationResources.AppResources.TitleSignatureSaved, string.Empty, LocalizationResources.AppResources.BtnOK);
        }

        private bool CanDeleteSignature() => IsSignatureSaved && SelectedSignatureBytes != null;

        private async Task DeleteSignature()
        {
            using var busy = ShowBusyWhileExecuting();

            var deleted = await TryToDeleteSignatureFromDataProvider();
            if (!deleted)
            {
                await _DialogService.DisplayAlert(LocalizationResources.AppResources.TitleErrorDeletingSignature, string.Empty, LocalizationResources.AppResources.BtnOK);
                return;
            }

            await Routing.GoBack();
            await _DialogService.DisplayAlert(LocalizationResources.AppResources.TitleSignatureDeleted, string.Empty, LocalizationResources.AppResources.BtnOK);
        }

        private void EvaluateIfCommandsCanExecute()
        {
            // Queued on the main thread so that bound controls get the command-state change from
            // the UI thread, whatever thread raised the property change.
            Device.BeginInvokeOnMainThread(() =>
            {
                SaveSignatureCommand.RaiseCanExecuteChanged();
                DeleteSignatureCommand.RaiseCanExecuteChanged();
            });
        }

        private async Task<byte[]> TryToGetBytesFromDataProvider()
        {
            try
            {
                // SignatureFile is passed to the provider as the file to fetch. Any exception
                // gives null, which is treated as no image.
                return await DataProvider.GetPhotoBytes(SelectedSignature.SignatureFile);
            }
            catch
            {
                return null;
            }
        }

        private async Task<bool> TryToSaveSignatureInDataProvider()
        {
            try
            {
                // Saves the current bytes under this event's ID and the selected user's ID.
                // Exceptions become false, which shows the error alert.
                return await DataProvider.SaveSignature(_Meeting.TrainingEventId, SelectedSignature.TrainingUserId, SelectedSignatureBytes);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private async Task<bool> TryToDeleteSignatureFromDataProvider()
        {
            try
            {
                // Removes the signature for this event and user. False or an exception shows the
                // error alert and keeps the page open.
                return await DataProvider.DeleteSignature(_Meeting.TrainingEventId, SelectedSignature.TrainingUserId);
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
