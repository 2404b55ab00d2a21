/*
 * Drives a screen that steps through the items of one form section one question at a time, and
 * writes answers, Cat flags, notes, signatures and photos back through the REST service. The
 * caller fills the static PassedFormItems and PassedSelectedItem before navigating here. On
 * appearing, LoadFormItems copies them into CurrentSectionItems, and SetCurrentQuestion builds a
 * question object for the chosen item and fills the bound properties from it. Edits flow back into
 * the current FormItem through OnPropertyChanged and Photos_CollectionChanged, so the items
 * themselves hold the pending state. Save and Cancel both end in SaveFormItems, which writes every
 * item record before any signature or photo and navigates back only when all of them succeeded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PelbeLor.LocalizationResources;
using PelbeLor.Models;
using System.Runtime.CompilerServices;
using PelbeLor.Services;
using PelbeLor.Services.Routing;
using PelbeLor.ViewModels.Questions;
using Splat;
using Sri.Xamarin.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Collections.Specialized;

namespace PelbeLor.ViewModels
{
    /// <summary>
    /// Shell navigation query parameters fill these string properties; FormId is passed to every
    /// service call, so it must arrive before any save or photo load.
    /// </summary>
    [QueryProperty(nameof(FormId), "formid")]
    [QueryProperty(nameof(SectionId), "sectionid")]
    [QueryProperty(nameof(FormItemId), "formitemid")]
    [QueryProperty(nameof(SectionName), "sectionname")]
    public class EditQuestionViewModel : BaseViewModel
    {
        #region Fields And Variables

        readonly IRestService _Service;
        readonly IDialogService _Dialogs;

        string _FormId;
        string _SectionId;
        string _FormItemId;
        string _SectionName;

        int _CurrentQuestionNumber;
        int _TotalQuestions;
        string _CurrentQuestionText;
        string _CurrentQuestionInstructions;
        bool _RequiresCorrectiveAction;
        string _CorrectiveActionNotes;
        string _Notes;
        QuestionBase _CurrentQuestion;
        string _CurrentFormItemId;
        bool _ShowCorrectiveAction;
        bool _ShowNotes;
        /// <summary>
        /// Holds the raw image bytes shown in the view, one entry per photo of the current item
        /// that is not marked ShouldDelete, in the same order; photo index mapping in DeletePhoto
        /// and UpdatePhoto depends on this.
        /// </summary>
        ObservableCollection<byte[]> _Photos;
        bool _ShowFollowupQuestions;
        FormItem _SelectedFollowupQuestion;

        /// <summary>
        /// Set only while LoadPhotos refills Photos, so the adds it makes are not recorded as new
        /// user photos.
        /// </summary>
        bool _IsLoadingPhotos;

        #endregion

        #region Properties

        /// <summary>
        /// Filled by the caller before navigation and read in LoadFormItems; it must be set before
        /// the page first appears.
        /// </summary>
        public static ObservableCollection<FormItem> PassedFormItems { get; set; }

        /// <summary>
        /// Starts as the item the caller chose and is overwritten by SetCurrentQuestion on every
        /// non-label move, so a reload of the section reopens the last question shown.
        /// </summary>
        public static FormItem PassedSelectedItem { get; set; }

        public string FormId
        {
            get => _FormId;
            set => SetProperty(ref _FormId, value);
        }

        public string SectionId
        {
            get => _SectionId;
            set => SetProperty(ref _SectionId, value);
        }

        public string FormItemId
        {
            get => _FormItemId;
            set => SetProperty(ref _FormItemId, value);
        }

        public string SectionName
        {
            get => _SectionName;
            set => SetProperty(ref _SectionName, value);
        }

        public int CurrentQuestionNumber
        {
            get => _CurrentQuestionNumber;
            set => SetProperty(ref _CurrentQuestionNumber, value);
        }

        public int TotalQuestions
        {
            get => _TotalQuestions;
            set => SetProperty(ref _TotalQuestions, value);
        }

        public string CurrentQuestionText
        {
            get => _CurrentQuestionText;
            set => SetProperty(ref _CurrentQuestionText, value);
        }

        public string CurrentQuestionInstructions
        {
            get => _CurrentQuestionInstructions;
            set => SetProperty(ref _CurrentQuestionInstructions, value);
        }

        public bool RequiresCorrectiveAction
        {
            get => _RequiresCorrectiveAction;
            set => SetProperty(ref _RequiresCorrectiveAction, value);
        }

        public string CorrectiveActionNotes
        {
            get => _CorrectiveActionNotes;
            set => SetProperty(ref _CorrectiveActionNotes, value);
        }

        public string Notes
        {
            get => _Notes;
            set => SetProperty(ref _Notes, value);
        }

        public QuestionBase CurrentQuestion
        {
            get => _CurrentQuestion;
            set => SetProperty(ref _CurrentQuestion, value);
        }

        public string CurrentFormItemId
        {
            get => _CurrentFormItemId;
            set => SetProperty(ref _CurrentFormItemId, value);
        }

        public bool ShowCorrectiveAction
        {
            get => _ShowCorrectiveAction;
            set => SetProperty(ref _ShowCorrectiveAction, value);
        }

        public bool ShowNotes
        {
            get => _ShowNotes;
            set => SetProperty(ref _ShowNotes, value);
        }

        public ObservableCollection<byte[]> Photos
        {
            get => _Photos;
            set => SetProperty(ref _Photos, value);
        }

        public bool ShowFollowupQuestions
        {
            get => _ShowFollowupQuestions;
            set => SetProperty(ref _ShowFollowupQuestions, value);
        }

        public ObservableCollection<FormItem> FollowupQuestions { get; }

        public FormItem SelectedFollowupQuestion
        {
            get => _SelectedFollowupQuestion;
            set => SetProperty(ref _SelectedFollowupQuestion, value);
        }

        public ObservableCollection<FormItem> CurrentSectionItems { get; }

        /// <summary>
        /// Exposed so the view can ask the user before it removes a photo from Photos; the removal
        /// itself is what marks the photo for deletion.
        /// </summary>
        public Func<Task<bool>> ConfirmPhotoDeleteFunc => ConfirmPhotoDelete;

        #endregion

        #region Commands

        public IAsyncCommand SaveCommand { get; set; }

        public IAsyncCommand CancelCommand { get; set; }

        public IAsyncCommand PreviousCommand { get; set; }

        public IAsyncCommand NextCommand { get; set; }

        public Command SelectFollowupQuestionCommand { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Each null dependency falls back to the Splat locator, so the parameterless constructor
        /// resolves both services from there.
        /// </summary>
        public EditQuestionViewModel(IRestService service, IRoutingService routing, IDialogService dialogs) : base(routing)
        {
            _Service = service ?? Locator.Current.GetService<IRestService>();
            _Dialogs = dialogs ?? Locator.Current.GetService<IDialogService>();
            CurrentSectionItems = new ObservableCollection<FormItem>();
            FollowupQuestions = new ObservableCollection<FormItem>();

            Photos = new ObservableCollection<byte[]>();
            // The handler is attached once here, so Photos must be cleared and refilled rather
            // than replaced for changes to keep reaching the current item.
            Photos.CollectionChanged += Photos_CollectionChanged;

            SaveCommand = new AsyncCommand(Save);
            CancelCommand = new AsyncCommand(Cancel);
            // Previous and Next are guarded by CanPrevious and CanNext, which SetCurrentQuestion
            // re-evaluates after every move.
            PreviousCommand = new AsyncCommand(Previous, CanPrevious);
            NextCommand = new AsyncCommand(Next, CanNext);
            SelectFollowupQuestionCommand = new Command(SelectFollowupQuestion);
        }

        public EditQuestionViewModel() : this(null, null, null)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Mirrors edits of Notes, RequiresCorrectiveAction and CorrectiveActionNotes into the
        /// current FormItem, and opens the followup editor when a followup question is selected.
        /// Because SetCurrentQuestion sets CurrentQuestion before these properties, loading a
        /// question also writes them back into the new item; for example an item with Cat "1" ends
        /// up with Cat "Y".
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            var item = CurrentQuestion?.Item;
            if (propertyName == nameof(Notes) && item != null)
            {
                item.Notes = Notes;
            }

            if (propertyName == nameof(RequiresCorrectiveAction) && item != null)
            {
                // The item stores the flag as "Y" or "N"; SaveItemValue converts it to "1" or "0"
                // for the service.
                item.Cat = RequiresCorrectiveAction ? "Y" : "N";
            }

            if (propertyName == nameof(CorrectiveActionNotes) && item != null)
            {
                item.CatNotes = CorrectiveActionNotes;
            }

            // Only a non-null selection navigates, so clearing the selection after the editor
            // returns does not open it again.
            if (propertyName == nameof(SelectedFollowupQuestion) && SelectedFollowupQuestion != null)
            {
                await EditFollowupQuestion();
            }
        }

        /// <summary>
        /// Translates view changes of Photos into changes on the current item's Photo list without
        /// calling the service. Reset, which Photos.Clear raises, matches none of the branches, so
        /// clearing when switching questions leaves the item's photos untouched.
        /// </summary>
        void Photos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_IsLoadingPhotos)
            {
                // when we are loading photos, we don't really care what is done with changed,so short circuit and exit
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                AddPhotos(e.NewItems.Cast<byte[]>());
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // The index refers to the visible list, which skips deleted photos; DeletePhoto
                // maps it back to the item's own list.
                var indexOfRemove = e.OldStartingIndex;
                DeletePhoto(indexOfRemove);
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                var indexOfExisting = e.OldStartingIndex;
                UpdatePhoto(indexOfExisting);
            }
        }

        /// <summary>
        /// When returning from the followup editor a followup question is still selected, so its
        /// result is saved instead of reloading the section, which would move the screen back to
        /// PassedSelectedItem.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;

            if (SelectedFollowupQuestion != null)
            {
                await SaveFollowupQuestionIfNeeded();
            }
            else
            {
                await LoadFormItems();
            }

            IsBusy = false;
        }

        /// <summary>
        /// Saves the followup item only when the editor reported success. The record is saved
        /// before the signature because SaveItemValue may assign the InspectionItemId that
        /// SaveSignatureIfNeeded requires. On failure the alert is shown and the list is not
        /// reloaded.
        /// </summary>
        async Task SaveFollowupQuestionIfNeeded()
        {
            if (EditFollowupQuestionViewModel.DialogResult)
            {
                var saved = await SaveItemValue(SelectedFollowupQuestion);

                if (!saved)
                {
                    SelectedFollowupQuestion = null;
                    await _Dialogs.DisplayAlert(AppResources.AlertTitleEditQustCouldNtSave, AppResources.AlertMessageEditQustCouldNtSave, AppResources.AlertBtnOK);
                    return;
                }

                await SaveSignatureIfNeeded(SelectedFollowupQuestion);
                // load the followup questions again so when we return to the question, they are displayed
                LoadFollowupQuestions();
            }

            // Clearing the selection lets the next OnPageAppearing reload the section normally and
            // lets the same followup be picked again.
            SelectedFollowupQuestion = null;
        }

        protected override Task OnBackButton(object source)
        {
            return Cancel();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stays on the page when any record, signature or photo failed to save; SaveFormItems has
        /// already alerted for record failures.
        /// </summary>
        async Task Save()
        {
            var saved = await SaveFormItems();

            if (saved)
            {
                // navigate backwards when save succeeds
                await Routing.GoBack();
            }
        }

        async Task Cancel()
        {
            // Cancel still saves: the current question is restored and its photo changes are
            // dropped, then every other item in the section is saved and the page closes only if
            // that succeeds.
            var shouldCancel = await _Dialogs.DisplayYesNoAlert(AppResources.AlertTitleEditQustCancel, AppResources.AlertMessageEditQustCancel, AppResources.Btn_Yes, AppResources.Btn_No);
            if (shouldCancel)
            {
                if (CurrentQuestion != null)
                {
                    CurrentQuestion.ResetToPreviousValue();
                    // Clearing the item's photo list discards pending adds, deletes and
                    // replacements, so nothing of this item's photos is sent.
                    CurrentQuestion.Item.Photos.Clear();
                }

                var saved = await SaveFormItems(true);

                if (saved)
                {
                    // navigate backwards when save succeeds
                    await Routing.GoBack();
                }
            }
        }

        /// <summary>
        /// CurrentQuestionNumber is 1-based; with 5 items, Previous is disabled on question 1 and
        /// Next on question 5.
        /// </summary>
        bool CanPrevious()
        {
            return CurrentQuestionNumber > 1;
        }

        /// <summary>
        /// For question 3, moveTo is 2 and index 1 is loaded, which is the second item.
        /// </summary>
        async Task Previous()
        {
            var moveTo = CurrentQuestionNumber - 1;
            // current question is 1 based, but our items are 0 based
            await SetCurrentQuestion(moveTo - 1);
        }

        bool CanNext()
        {
            return CurrentQuestionNumber < CurrentSectionItems.Count;
        }

        /// <summary>
        /// For question 3, moveTo is 2 and index 3 is loaded, which is the fourth item.
        /// </summary>
        async Task Next()
        {
            var moveTo = CurrentQuestionNumber - 1;
            await SetCurrentQuestion(moveTo + 1);
        }

        async Task LoadFormItems()
        {
            CurrentSectionItems.Clear();

            PassedFormItems.ForEach(x => CurrentSectionItems.Add(x));

            // IndexOf gives -1 when the passed item is not in the list, and SetCurrentQuestion
            // then returns without showing any question.
            var index = CurrentSectionItems.IndexOf(PassedSelectedItem);
            await SetCurrentQuestion(index);
        }

        /// <summary>
        /// Runs in two phases: item records first, then signatures and photos, because
        /// SavePhotosIfNeeded and SaveSignatureIfNeeded skip or reject items whose InspectionItemId
        /// is still "0" and only a successful record save replaces it. excludeCurrentItem leaves
        /// out the current question's item, matched by reference.
        /// </summary>
        async Task<bool> SaveFormItems(bool excludeCurrentItem = false)
        {
            IsBusy = true;

            var currentItem = CurrentQuestion?.Item;

            // save all the current single answer values
            var saveTasks = await SaveAllItemRecords(excludeCurrentItem, currentItem);

            // see if any returned false
            var hasAnyFalse = saveTasks.Any(itemWasSaved => !itemWasSaved.Result);
            if (hasAnyFalse)
            {
                await _Dialogs.DisplayAlert(AppResources.AlertTitleEditQustCanNotSave, AppResources.AlertMessageEditQustCanNotSave, AppResources.AlertBtnOK);
                IsBusy = false;
                return false;
            }

            // save all the signature/photo items
            var saveImageTasks = await SaveAllPhotosAndSignatures(excludeCurrentItem, currentItem);
            // True when no signature or photo task returned false; an empty list also counts as
            // success.
            var allImagesAreSaved = !saveImageTasks.Any(photoWasSaved => !photoWasSaved.Result);

            IsBusy = false;

            return allImagesAreSaved;
        }

        /// <summary>
        /// Starts a signature task and a photo task for every included item and runs them all at
        /// once, returning the finished tasks so the caller can read each result.
        /// </summary>
        async Task<List<Task<bool>>> SaveAllPhotosAndSignatures(bool excludeCurrentItem, FormItem currentItem)
        {
            var saveImageTasks = new List<Task<bool>>();

            foreach (var item in CurrentSectionItems)
            {
                if (excludeCurrentItem && ReferenceEquals(item, currentItem))
                {
                    continue;
                }

                saveImageTasks.Add(SaveSignatureIfNeeded(item));
                saveImageTasks.Add(SavePhotosIfNeeded(item));
            }

            await Task.WhenAll(saveImageTasks);
            return saveImageTasks;
        }

        /// <summary>
        /// Starts one record save per included item concurrently and returns the completed tasks; a
        /// failed save shows up as a false result, not an exception, because SaveItemInService
        /// catches errors.
        /// </summary>
        async Task<List<Task<bool>>> SaveAllItemRecords(bool excludeCurrentItem, FormItem currentItem)
        {
            var saveTasks = new List<Task<bool>>();

            foreach (var item in CurrentSectionItems)
            {
                if (excludeCurrentItem && ReferenceEquals(item, currentItem))
                {
                    // skip this one
                }
                else
                {
                    // save this one
                    saveTasks.Add(SaveItemValue(item));
                }
            }

            await Task.WhenAll(saveTasks);
            return saveTasks;
        }

        Task<bool> ConfirmPhotoDelete()
        {
            return _Dialogs.DisplayYesNoAlert(AppResources.AlertTitleEditQustDelPhoto, AppResources.AlertMesageEditQustDelPhoto, AppResources.Btn_Yes, AppResources.Btn_No);
        }

        /// <summary>
        /// Sends the pending photo changes of one item one at a time and keeps going after a
        /// failure, returning false if any call failed. Photos loaded from the server keep null
        /// PhotoBytes because LoadPhotos keeps their bytes only in Photos, so they are sent again
        /// only after UpdatePhoto fills in new bytes or DeletePhoto marks them.
        /// </summary>
        async Task<bool> SavePhotosIfNeeded(FormItem item)
        {
            if (item.Photos.Count > 0 && item.InspectionItemId != "0")
            {
                var allSucceeded = true;
                foreach (var photo in item.Photos)
                {
                    if (photo.ShouldDelete)
                    {
                        var result = await _Service.DeletePhotoAsync(photo.FormItemPictureId);
                        allSucceeded = allSucceeded && result;
                    }
                    else if (photo.PhotoBytes != null)
                    {
                        var result = await _Service.UpdatePhotoAsync(FormId, item.InspectionItemId, photo.FormItemPictureId, string.Empty, photo.PhotoBytes);
                        allSucceeded = allSucceeded && result;
                    }
                }

                return allSucceeded;
            }

            // An item that has photos but no saved record cannot take them; the user is told and
            // the save counts as failed.
            if (item.Photos.Count > 0 && item.InspectionItemId == "0")
            {
                await _Dialogs.DisplayAlert(AppResources.AlertTitleEditQustCanNotSavePhoto, AppResources.AlertMessageEditQustCanNotSavePhoto, AppResources.AlertBtnOK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when there is nothing to send, so non-signature items never fail this step.
        /// </summary>
        async Task<bool> SaveSignatureIfNeeded(FormItem item)
        {
            var saved = true;
            if (item.QuestionTypeId == QuestionType.Signature && item.NewSignatureImageBytes != null && item.InspectionItemId != "0")
            {
                saved = await _Service.UpdateSignatureAsync(FormId, item.InspectionItemId, item.ChecklistItemId, item.Notes, item.NewSignatureImageBytes);

                if (saved)
                {
                    // Clearing the bytes after a successful upload stops a later save from sending
                    // the same signature again.
                    item.NewSignatureImageBytes = null;
                }
            }

            return saved;
        }

        /// <summary>
        /// Builds the single record the service expects from the item's current answer. Cat is
        /// normalised: "Y" or "1" become "1", anything else, including null, becomes "0".
        /// </summary>
        async Task<bool> SaveItemValue(FormItem item)
        {
            var iv = new ItemValue
            {
                QuestionTypeId = (int) item.QuestionTypeId,
                InspectionItemId = item.InspectionItemId,
                CheckListItemId = item.ChecklistItemId,
                CheckListItemDetailId = item.ChecklistItemDetailId,
                ItemOptionValue = item.ItemOptionValue,
                Value = item.ItemValue,
                Cat = item.Cat == "Y" || item.Cat == "1" ? "1" : "0",
                CatNotes = item.CatNotes,
                Notes = item.Notes
            };

            var newInspectionItemId = await SaveItemInService(iv);

            // Negative means failure, including the -1 from an exception in SaveItemInService; any
            // other value is taken as the record id.
            if (newInspectionItemId < 0)
            {
                // failure!
                return false;
            }
            else if (item.InspectionItemId == "0")
            {
                // if success, update the inspectionItemId field
                item.InspectionItemId = newInspectionItemId.ToString();
            }

            return true;
        }

        /// <summary>
        /// Turns any exception from the service into -1, which SaveItemValue treats as failure.
        /// </summary>
        async Task<int> SaveItemInService(ItemValue value)
        {
            try
            {
                return await _Service.SaveItemsAsync(FormId, new List<ItemValue> {value});
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Switches the screen to the item at a 0-based index. An out-of-range index, such as -1
        /// from LoadFormItems, returns before anything changes, including IsBusy.
        /// </summary>
        async Task SetCurrentQuestion(int index)
        {
            // verify we don't run off the end
            if (index >= CurrentSectionItems.Count || index < 0)
            {
                return;
            }

            IsBusy = true;

            // if there is a currentQuestion, unhook the event handlers
            if (CurrentQuestion != null)
            {
                // The old question's handler is removed before TearDown so it stops changing
                // ShowNotes and ShowFollowupQuestions once another question is shown.
                CurrentQuestion.QuestionValueChanged -= CurrentQuestion_QuestionValueChanged;
                CurrentQuestion.TearDown();
            }

            // now set the next question
            TotalQuestions = CurrentSectionItems.Count;
            CurrentQuestionNumber = index + 1;
            var currentItem = CurrentSectionItems[index];

            // if it is a label type, just give the information to the user and don't allow input or move to next answer
            if (currentItem.QuestionTypeId == QuestionType.Label)
            {
                // For a label item only the counters change; the question fields are not
                // reassigned and PassedSelectedItem keeps its previous value.
                await _Dialogs.DisplayAlert(string.Empty, currentItem.ItemOption1Value, AppResources.AlertBtnOK);
            }
            else
            {

                // clear out the old photos
                Photos.Clear();

                CurrentQuestionText = currentItem.Question;
                CurrentQuestionInstructions = currentItem.QuestionInfo;
                // The question object is created before Notes and the Cat fields are set below, so
                // OnPropertyChanged writes those values into this item and not the previous one.
                CurrentQuestion = QuestionFactory.Create(currentItem);

                // now hook the event handler back up
                CurrentQuestion.QuestionValueChanged += CurrentQuestion_QuestionValueChanged;

                // CurrentFormItemId is "0" for an item with no saved record yet.
                CurrentFormItemId = currentItem.InspectionItemId;

                ShowCorrectiveAction = currentItem.ShowCorrectiveAction;
                // Only "Y" or "1" counts as requiring action; null or empty does not.
                RequiresCorrectiveAction = currentItem.Cat == "Y" || currentItem.Cat == "1";
                CorrectiveActionNotes = currentItem.CatNotes;

                // Notes show only when UseNotes is "Y", and for a YesNoNA question only while its
                // answer is not "/". For example a YesNoNA item answered "/" hides notes, while
                // any other type with UseNotes "Y" shows them.
                ShowNotes = currentItem.UseNotes == "Y" && (currentItem.QuestionTypeId != QuestionType.YesNoNA || (currentItem.QuestionTypeId == QuestionType.YesNoNA && currentItem.ItemOptionValue != "/"));
                Notes = currentItem.Notes;

                // ShowFollowupQuestions can be true when the QuestionType is YesNoNA and the answer is No
                // or when the followup questions are to be answered no matter the response
                // otherwise it will be false, at this point
                ShowFollowupQuestions = currentItem.ShowFollowupQuestions;
                LoadFollowupQuestions();


                // Photos stays empty from the Clear above when the item has no photos.
                if (currentItem.IsPhotoAvailable)
                {
                    await LoadPhotos();
                }

                PassedSelectedItem = currentItem;
            }

            // Command state changes are raised on the main thread because this method may resume
            // off it after an await.
            Device.BeginInvokeOnMainThread(() =>
            {
                SaveCommand.RaiseCanExecuteChanged();
                PreviousCommand.RaiseCanExecuteChanged();
                NextCommand.RaiseCanExecuteChanged();
            });

            IsBusy = false;
        }

        /// <summary>
        /// Recomputes notes and followup visibility while the user changes a YesNoNA answer, using
        /// the same "/" rule as SetCurrentQuestion; other question types leave both flags
        /// unchanged.
        /// </summary>
        void CurrentQuestion_QuestionValueChanged(object sender, QuestionValueChangedEventArgs e)
        {
            if (!(sender is QuestionBase question))
            {
                return;
            }

            // this only applies to YesNoNA questions
            if (question.Item.QuestionTypeId == QuestionType.YesNoNA)
            {
                ShowNotes = question.Item.UseNotes == "Y" && e.NewValue != "/";
                ShowFollowupQuestions = question.Item.ShowFollowupQuestions;
            }
        }

        /// <summary>
        /// Rebuilds the followup list from the current item's children and gives each child the
        /// parent's colors. The list is cleared first, so an item without children leaves it empty.
        /// </summary>
        void LoadFollowupQuestions()
        {
            FollowupQuestions.Clear();


            if (CurrentQuestion?.Item?.ChildItems == null || CurrentQuestion.Item.ChildItems.Count <= 0)
            {
                return;
            }

            CurrentQuestion.Item.ChildItems.ForEach(x =>
                                                    {
                                                        x.FormsColors = CurrentQuestion.Item.FormsColors;
                                                        FollowupQuestions.Add(x);
                                                    });
        }

        /// <summary>
        /// Fetches the item's photo list from the service only when the item has none yet, so
        /// pending local changes are not overwritten. Photos marked for deletion are left out,
        /// which keeps Photos aligned with the non-deleted entries of the item's list.
        /// </summary>
        async Task LoadPhotos()
        {
            var currentItem = CurrentQuestion?.Item;

            if (currentItem == null)
            {
                return;
            }

            if (currentItem.IsPhotoAvailable && currentItem.Photos.Count <= 0)
            {
                currentItem.Photos = await _Service.GetPhotosAsync(FormId, currentItem.InspectionItemId);
            }

            _IsLoadingPhotos = true;

            Photos.Clear();

            foreach (var photo in currentItem.Photos)
            {
                if (!photo.ShouldDelete)
                {
                    // Bytes from the server are kept only in Photos; the Photo itself keeps null
                    // PhotoBytes, so SavePhotosIfNeeded will not upload it again unchanged.
                    var bytes = photo.PhotoBytes ?? await _Service.GetByteArrayAsync(photo.File);

                    Photos.Add(bytes);
                }
            }

            _IsLoadingPhotos = false;
        }

        // make all these operations on the data only add/remove/update. No communication to the service
        void AddPhotos(IEnumerable<byte[]> enumerable)
        {
            var currentItem = CurrentQuestion?.Item;

            if (currentItem == null)
            {
                return;
            }

            // FormItemPictureId "0" marks each added photo as new for the upload.
            enumerable.ForEach(x => currentItem.Photos.Add(new Photo {PhotoBytes = x, FormItemPictureId = "0"}));

            currentItem.HasImage = 1;
        }

        /// <summary>
        /// indexOfRemove counts only non-deleted photos, matching Photos. For example with [A
        /// deleted, B, C], removing index 1 marks C. Out-of-range indexes are ignored.
        /// </summary>
        void DeletePhoto(int indexOfRemove)
        {
            var currentItem = CurrentQuestion?.Item;

            if (currentItem == null)
            {
                return;
            }

            var nonDeletedPhotos = currentItem.Photos.Where(x => !x.ShouldDelete);

            var count = nonDeletedPhotos.Count();

            if (count > indexOfRemove)
            {
                // The photo is only marked; SavePhotosIfNeeded deletes it from the service on the
                // next save.
                nonDeletedPhotos.ElementAt(indexOfRemove).ShouldDelete = true;
            }
        }

        /// <summary>
        /// Copies the replacement bytes into the matching non-deleted photo so the next save
        /// uploads them with the photo's existing FormItemPictureId.
        /// </summary>
        void UpdatePhoto(int indexOfExisting)
        {
            var currentItem = CurrentQuestion?.Item;

            if (currentItem == null)
            {
                return;
            }

            var nonDeletedPhotos = currentItem.Photos.Where(x => !x.ShouldDelete);

            var count = nonDeletedPhotos.Count();

            if (count > indexOfExisting)
            {
                nonDeletedPhotos.ElementAt(indexOfExisting).PhotoBytes = Photos[indexOfExisting];
            }
        }

        /// <summary>
        /// Ignores anything that is not a FormItem; the assignment triggers navigation through
        /// OnPropertyChanged.
        /// </summary>
        void SelectFollowupQuestion(object selected)
        {
            if (!(selected is FormItem selectedItem))
            {
                return;
            }

            SelectedFollowupQuestion = selectedItem;
        }

        async Task EditFollowupQuestion()
        {
            await Routing.EditFollowupQuestion(SelectedFollowupQuestion);
        }

        #endregion
    }
}
