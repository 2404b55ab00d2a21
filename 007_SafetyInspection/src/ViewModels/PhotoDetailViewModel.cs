/*
 * Backs the detail page of one job photo. The user attaches the photo to a subcategory item of an
 * inspection, or to an observation of an ad hoc job, fills in answers, counts, comments, ratings
 * and responsible parties, and saves. The static PassedSelectedItem must be set before the page
 * appears. OnPageAppearing loads the lists once, and OnPropertyChanged then loads details for each
 * new selection. Update chains through UpdateInspection or UpdateObservation, UpdatePhoto,
 * UpdatePhotoDesc and then UpdatePhotoFile, UpdatePhotoSubCat or UpdateSubCat, sharing ids through
 * fields. Each step posts to the server or writes local SQL, depending on whether
 * _Variables.JobStat is "online".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using SafetyInspection.Views;
using SafetyReports.Resources;
using Splat;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace SafetyInspection.ViewModels
{
    /// <summary>
    /// One instance drives the main stack, the edit photo view and two responsible party views by
    /// toggling visibility flags, so each change of view sets several flags together. The save
    /// methods keep their ids in fields between steps, so they are meant to run in the order Update
    /// starts them.
    /// </summary>
    public class PhotoDetailViewModel : BaseViewModel
    {
        #region --- Fields ---
        /// <summary>
        /// _Service and _Routing come from the constructor or, when null, from the Splat locator.
        /// _Variables and _DialogService always come from the locator, so both must be registered
        /// before the view model is created.
        /// </summary>
        private readonly IRestService _Service;
        private readonly IRoutingService _Routing;
        private readonly IVariables _Variables;
        private readonly IDialogService _DialogService;

        /// <summary>
        /// Stays false until OnPageAppearing has loaded everything with a network. While it is
        /// false, OnPropertyChanged ignores all changes, so the selections made during loading do
        /// not start loads of their own. CancelInspection sets it back to false so that the next
        /// appearance loads again.
        /// </summary>
        private bool _initialLoad = false;

        /// <summary>
        /// MainStackIsVisible, EditPhotoIsVisible, RPStackOneIsVisible and RPStackTwoIsVisible are
        /// switched together by each view change, for example in EditPhoto and CancelEditPhoto.
        /// </summary>
        private bool _MainStackIsVisible = true;
        private bool _DetailOneIsVisible;
        private bool _DetailTwoIsVisible;

        /// <summary>
        /// OnPageAppearing sets exactly one of IsNormalInspection and IsAdHocInspection to true,
        /// based on whether the current job type is 6.
        /// </summary>
        private bool _IsNormalInspection = true;
        private bool _IsAdHocInspection = false;

        /// <summary>
        /// Turned on only when the user picks a subcategory after the first load. OnPageAppearing
        /// turns it off for a photo that already has a category.
        /// </summary>
        private bool _AddInstanceIsVisible = false;

        /// <summary>
        /// Holds the bytes that are shown and saved. TryToUpdatePhoto uploads them online, and
        /// offline they are written to a new file, both only when ImageEdited is set.
        /// </summary>
        private byte[] _CurrentImage;
        /// <summary>
        /// Edit buffer for the photo. EditPhoto copies CurrentImage into it, and a change
        /// notification for it makes OnPropertyChanged copy it back into CurrentImage, mark
        /// ImageEdited and rebuild the image source.
        /// </summary>
        private byte[] _CurrentImage2;

        private ImageSource _InspPhotoFile = (ImageSource)"";

        private string _PhotoDesc = "";

        private DropDownListItem _SelectedCategory;

        private DropDownListItem _SelectedSubCategory;

        /// <summary>
        /// SelectedCatId, SelectedSubCatId and ItemInstance are filled by the update methods and
        /// read by later save steps. A SelectedSubCatId of "0" makes UpdatePhotoFile go back
        /// without linking the photo. An ItemInstance of "-1" makes UpdateSubCat keep each row's
        /// own instance.
        /// </summary>
        private string SelectedCatId = "0";
        private string SelectedSubCatId = "0";
        private string ItemInstance = "-1";
        /// <summary>
        /// Set only by the CurrentImage2 handler. When true, the save uploads the image online or
        /// writes it to a new local file offline.
        /// </summary>
        private bool ImageEdited = false;

        /// <summary>
        /// UpdateSubCat copies this into every row as im "1" or "0", and LoadSubCategory sets it to
        /// true only when the loaded row's im is "1".
        /// </summary>
        private bool _ImportantCb = false;
        private bool _AddInstanceCb = false;
        private string _Comments = "";
        private string _CatComments = "";

        private bool _IsObservationSelected = false;
        /// <summary>
        /// Starts true. Setting it to true after the first load shows the responsible parties
        /// again. Setting it to false does nothing in OnPropertyChanged, so callers hide the
        /// parties themselves.
        /// </summary>
        private bool _IsNegativeObservation = true;
        private DropDownListItem _SelectedObservation;
        private RadioButtonListItem _SelectedObservationType;
        private string _DescribeObservation = "";
        private string _EnterRecommendation = "";
        private bool _ImmediatelyCorrectedCb = false;

        private string _SevertyRatingHeader = "";
        private DropDownListItem _SelectedSeverityRating;

        private string _ContributingFactorHeader = "";
        private DropDownListItem _SelectedContributingFactor;

        private bool _EditPhotoIsVisible;

        private bool _RPsIsVisible = true;
        /// <summary>
        /// Starts as the plain label. ShowSelectedRPs and AcceptRPs replace it with the count of
        /// selected parties followed by BtnRPsSelected.
        /// </summary>
        private string _AddRPText = AppResources.LblResponsibleParty;

        private bool _RPStackOneIsVisible;
        private bool _RPStackTwoIsVisible;

        /// <summary>
        /// Search text for LoadNewRPs. An empty value limits that query to 50 rows, and any other
        /// value to 1000.
        /// </summary>
        private string _AddNewRPSearch = "";

        /// <summary>
        /// Holds the job's parties as "id~name" pairs joined by "^", for example "5~Alpha^7~Beta".
        /// ShowSelectedRPs copies it from _Variables.CurrentSubContractors, and AddNewRPs rebuilds
        /// it.
        /// </summary>
        private string AvailableSubContractorList = "";
        /// <summary>
        /// Comma-separated ids of the parties ticked for this photo, such as "5,7". It is loaded
        /// from a row's or observation's scl, changed by AcceptRPs, cleared for a new instance or
        /// observation, and saved as scl.
        /// </summary>
        private string SelectedSubContractorList = "";
        /// <summary>
        /// Name filter for ShowSelectedRPs, matched as a case-insensitive substring. An empty value
        /// shows every party.
        /// </summary>
        private string _RPSearch = "";
        #endregion

        /// <summary>
        /// Static, so every instance shares it and it must be set before the page appears. Loads
        /// and saves read its c, s, ii, desc, file, PhotoBytes and jobRecId, and OnPageAppearing
        /// stores downloaded or read bytes back into PhotoBytes.
        /// </summary>
        public static Photo PassedSelectedItem { get; set; }

        /// <summary>
        /// Chosen once in the constructor from _Variables.IsValvoToEHS: green when true, red
        /// otherwise.
        /// </summary>
        public CheckboxColor CheckboxColor { get; set; }

        #region --- Detail Page Properties ---
        #region --- Bool Properties ---
        /// <summary>
        /// Gets/Sets the MainStackIsVisible property. This property notifies when it is changed.
        /// </summary>
        public bool MainStackIsVisible
        {
            get => _MainStackIsVisible;
            set => SetProperty(ref _MainStackIsVisible, value);
        }

        /// <summary>
        /// Gets/Sets the DetailOneIsVisible property. This property notifies when it is changed.
        /// </summary>
        public bool DetailOneIsVisible
        {
            get => _DetailOneIsVisible;
            set => SetProperty(ref _DetailOneIsVisible, value);
        }

        /// <summary>
        /// Gets/Sets the DetailTwoIsVisible property. This property notifies when it is changed.
        /// </summary>
        public bool DetailTwoIsVisible
        {
            get => _DetailTwoIsVisible;
            set => SetProperty(ref _DetailTwoIsVisible, value);
        }

        /// <summary>
        /// Gets/Sets the IsNormalInspection property. This property notifies when it is changed.
        /// </summary>
        public bool IsNormalInspection
        {
            get => _IsNormalInspection;
            set => SetProperty(ref _IsNormalInspection, value);
        }

        /// <summary>
        /// Gets/Sets the IsAdHocInspection property. This property notifies when it is changed.
        /// </summary>
        public bool IsAdHocInspection
        {
            get => _IsAdHocInspection;
            set => SetProperty(ref _IsAdHocInspection, value);
        }

        /// <summary>
        /// Gets/Sets the AddInstanceIsVisible property. This property notifies when it is changed.
        /// </summary>
        public bool AddInstanceIsVisible
        {
            get => _AddInstanceIsVisible;
            set => SetProperty(ref _AddInstanceIsVisible, value);
        }

        /// <summary>
        /// Gets/Sets the CurrentImage property. This property notifies when it is changed.
        /// </summary>
        public byte[] CurrentImage
        {
            get => _CurrentImage;
            set => SetProperty(ref _CurrentImage, value);
        }

        /// <summary>
        /// Gets/Sets the CurrentImage2 property. This property notifies when it is changed.
        /// </summary>
        public byte[] CurrentImage2
        {
            get => _CurrentImage2;
            // When this change is notified after the first load, OnPropertyChanged applies the
            // edited image to CurrentImage and returns to the main stack.
            set => SetProperty(ref _CurrentImage2, value);
        }

        /// <summary>
        /// Gets/Sets the InspPhotoFile property. This property notifies when it is changed.
        /// </summary>
        public ImageSource InspPhotoFile
        {
            get => _InspPhotoFile;
            set => SetProperty(ref _InspPhotoFile, value);
        }

        /// <summary>
        /// Gets/Sets the PhotoDesc property. This property notifies when it is changed.
        /// </summary>
        public string PhotoDesc
        {
            get => _PhotoDesc;
            set => SetProperty(ref _PhotoDesc, value);
        }

        /// <summary>
        /// Gets the CategoryList property. This property notifies when it is changed.
        /// </summary>
        public ObservableCollection<DropDownListItem> CategoryList { get; }

        /// <summary>
        /// Gets/Sets the SelectedCategory property. This property notifies when it is changed.
        /// </summary>
        public DropDownListItem SelectedCategory
        {
            get => _SelectedCategory;
            // When this change is notified after the first load, OnPropertyChanged reloads the
            // category comments and the subcategory list for the new value.
            set => SetProperty(ref _SelectedCategory, value);
        }

        /// <summary>
        /// Gets the SubCategoryList property. This property notifies when it is changed.
        /// </summary>
        public ObservableCollection<DropDownListItem> SubCategoryList { get; }

        /// <summary>
        /// Gets/Sets the SelectedSubCategory property. This property notifies when it is changed.
        /// </summary>
        public DropDownListItem SelectedSubCategory
        {
            get => _SelectedSubCategory;
            // When notified after the first load, a non-null value loads that subcategory instance
            // and shows both detail sections and the add instance checkbox.
            set => SetProperty(ref _SelectedSubCategory, value);
        }

        public ObservableCollection<subCatDisplay> SubCategories { get; }

        public Command YesCommand { get; set; }

        public Command NoCommand { get; set; }

        public Command UnSafeMinusCommand { get; set; }

        public Command UnSafePlusCommand { get; set; }

        public Command SafeMinusCommand { get; set; }

        public Command SafePlusCommand { get; set; }

        /// <summary>
        /// Gets/Sets the ImportantCb property. This property notifies when it is changed.
        /// </summary>
        public bool ImportantCb
        {
            get => _ImportantCb;
            set => SetProperty(ref _ImportantCb, value);
        }

        /// <summary>
        /// Gets/Sets the AddInstanceCb property. This property notifies when it is changed.
        /// </summary>
        public bool AddInstanceCb
        {
            get => _AddInstanceCb;
            // When notified after the first load, true blanks the answers and details for a new
            // instance, and false reloads the stored ones.
            set => SetProperty(ref _AddInstanceCb, value);
        }

        /// <summary>
        /// Gets/Sets the Comments property. This property notifies when it is changed.
        /// </summary>
        public string Comments
        {
            get => _Comments;
            set => SetProperty(ref _Comments, value);
        }

        /// <summary>
        /// Gets/Sets the CatComments property. This property notifies when it is changed.
        /// </summary>
        public string CatComments
        {
            get => _CatComments;
            set => SetProperty(ref _CatComments, value);
        }

        /// <summary>
        /// Gets/Sets the IsObservationSelected property. This property notifies when it is changed.
        /// </summary>
        public bool IsObservationSelected
        {
            get => _IsObservationSelected;
            set => SetProperty(ref _IsObservationSelected, value);
        }

        /// <summary>
        /// Gets/Sets the IsNegativeObservation property. This property notifies when it is changed.
        /// </summary>
        public bool IsNegativeObservation
        {
            get => _IsNegativeObservation;
            set => SetProperty(ref _IsNegativeObservation, value);
        }

        /// <summary>
        /// Gets the ObservationList property. This property notifies when it is changed.
        /// </summary>
        public ObservableCollection<DropDownListItem> ObservationList { get; }

        /// <summary>
        /// Gets/Sets the SelectedObservation property. This property notifies when it is changed.
        /// </summary>
        public DropDownListItem SelectedObservation
        {
            get => _SelectedObservation;
            // When notified after the first load, a non-null value fills the observation fields
            // through LoadObservation.
            set => SetProperty(ref _SelectedObservation, value);
        }

        /// <summary>
        /// Gets/Sets the SelectedObservationType property. This property notifies when it is changed.
        /// </summary>
        public RadioButtonListItem SelectedObservationType
        {
            get => _SelectedObservationType;
            // When notified after the first load, the value "P" hides the negative details and the
            // parties. Any other value shows them and refreshes the party list.
            set => SetProperty(ref _SelectedObservationType, value);
        }

        /// <summary>
        /// Gets the ObservationType property. This property notifies when it is changed.
        /// </summary>
        public ObservableCollection<RadioButtonListItem> ObservationType { get; }

        /// <summary>
        /// Gets/Sets the DescribeObservation property. This property notifies when it is changed.
        /// </summary>
        public string DescribeObservation
        {
            get => _DescribeObservation;
            set => SetProperty(ref _DescribeObservation, value);
        }

        /// <summary>
        /// Gets/Sets the EnterRecommendation property. This property notifies when it is changed.
        /// </summary>
        public string EnterRecommendation
        {
            get => _EnterRecommendation;
            set => SetProperty(ref _EnterRecommendation, value);
        }

        /// <summary>
        /// Gets/Sets the ImmediatelyCorrectedCb property. This property notifies when it is changed.
        /// </summary>
        public bool ImmediatelyCorrectedCb
        {
            get => _ImmediatelyCorrectedCb;
            set => SetProperty(ref _ImmediatelyCorrectedCb, value);
        }

        /// <summary>
        /// Gets the OshaStandardCommand property.
        /// </summary>
        public Command OshaStandardCommand { get; }

        /// <summary>
        /// Gets the RecommendationCommand property.
        /// </summary>
        public Command RecommendationCommand { get; }

        /// <summary>
        /// Gets the SevertyRatingHeader property. This property notifies when it is changed.
        /// </summary>
        public string SevertyRatingHeader
        {
            get => _SevertyRatingHeader;
            set => SetProperty(ref _SevertyRatingHeader, value);
        }

        /// <summary>
        /// Gets/Sets the SelectedSeverityRating property. This property notifies when it is changed.
        /// </summary>
        public DropDownListItem SelectedSeverityRating
        {
            get => _SelectedSeverityRating;
            set => SetProperty(ref _SelectedSeverityRating, value);
        }

        /// <summary>
        /// Gets the SeverityRatingList property. This property notifies when it is changed.
        /// </summary>
        public ObservableCollection<DropDownListItem> SeverityRatingList { get; }

        /// <summary>
        /// Gets the ContributingFactorHeader property. This property notifies when it is changed.
        /// </summary>
        public string ContributingFactorHeader
        {
            get => _ContributingFactorHeader;
            set => SetProperty(ref _ContributingFactorHeader, value);
        }

        /// <summary>
        /// Gets/Sets the SelectedContributingFactor property. This property notifies when it is changed.
        /// </summary>
        public DropDownListItem SelectedContributingFactor
        {
            get => _SelectedContributingFactor;
            set => SetProperty(ref _SelectedContributingFactor, value);
        }

        /// <summary>
        /// Gets the _ContributingFactorList property. This property notifies when it is changed.
        /// </summary>
        public ObservableCollection<DropDownListItem> ContributingFactorList { get; }

        /// <summary>
        /// Gets/Sets the _RPsIsVisible property. This property notifies when it is changed.
        /// </summary>
        public bool RPsIsVisible
        {
            get => _RPsIsVisible;
            set => SetProperty(ref _RPsIsVisible, value);
        }

        /// <summary>
        /// Gets the AddRPCommand property. This property notifies when it is changed.
        /// </summary>
        public Command AddRPCommand { get; }

        /// <summary>
        /// Gets/Sets the _AddRPText property. This property notifies when it is changed.
        /// </summary>
        public string AddRPText
        {
            get => _AddRPText;
            set => SetProperty(ref _AddRPText, value);
        }

        /// <summary>
        /// Gets the EditPhotoCommand property. This property notifies when it is changed.
        /// </summary>
        public Command EditPhotoCommand { get; }

        /// <summary>
        /// Gets the UpdateCommand property. This property notifies when it is changed.
        /// </summary>
        public Command UpdateCommand { get; }

        /// <summary>
        /// Gets the DeleteCommand property. This property notifies when it is changed.
        /// </summary>
        public Command DeleteCommand { get; }

        /// <summary>
        /// Gets the CancelInspectionCommand property. This property notifies when it is changed.
        /// </summary>
        public Command CancelInspectionCommand { get; }
        #endregion

        #region --- Edit Photo Properties ---
        /// <summary>
        /// Gets/Sets the EditPhotoIsVisible property. This property notifies when it is changed.
        /// </summary>
        public bool EditPhotoIsVisible
        {
            get => _EditPhotoIsVisible;
            set => SetProperty(ref _EditPhotoIsVisible, value);
        }
        #endregion

        #region --- Pick Responsible Party Properties ---
        /// <summary>
        /// Gets/Sets the RPStackOneIsVisible property. This property notifies when it is changed.
        /// </summary>
        public bool RPStackOneIsVisible
        {
            get => _RPStackOneIsVisible;
            set => SetProperty(ref _RPStackOneIsVisible, value);
        }

        /// <summary>
        /// Gets the AddMoreRPsCommand property. This property notifies when it is changed.
        /// </summary>
        public Command AddMoreRPsCommand { get; }

        /// <summary>
        /// Gets/Sets the RPSearch property. This property notifies when it is changed.
        /// </summary>
        public string RPSearch
        {
            get => _RPSearch;
            set => SetProperty(ref _RPSearch, value);
        }

        /// <summary>
        /// Gets the SearchRPsCommand property. This property notifies when it is changed.
        /// </summary>
        public Command SearchRPsCommand { get; }

        /// <summary>
        /// Gets the _RPList property. This property notifies when it is changed.
        /// </summary>
        public ObservableCollection<CheckboxListItem> RPList { get; }

        /// <summary>
        /// Gets the AcceptRPsCommand property. This property notifies when it is changed.
        /// </summary>
        public Command AcceptRPsCommand { get; }

        /// <summary>
        /// Gets the CancelRPsCommand property. This property notifies when it is changed.
        /// </summary>
        public Command CancelRPsCommand { get; }
        #endregion

        #region --- Add New Responsible Party Properties ---
        /// <summary>
        /// Gets/Sets the RPStackTwoIsVisible property. This property notifies when it is changed.
        /// </summary>
        public bool RPStackTwoIsVisible
        {
            get => _RPStackTwoIsVisible;
            set => SetProperty(ref _RPStackTwoIsVisible, value);
        }

        /// <summary>
        /// Gets/Sets the _AddNewRPSearch property. This property notifies when it is changed.
        /// </summary>
        public string AddNewRPSearch
        {
            get => _AddNewRPSearch;
            set => SetProperty(ref _AddNewRPSearch, value);
        }

        /// <summary>
        /// Gets the AddNewRPSearchCommand property. This property notifies when it is changed.
        /// </summary>
        public Command AddNewRPSearchCommand { get; }

        /// <summary>
        /// Gets the AddNewRPList property. This property notifies when it is changed.
        /// </summary>
        public ObservableCollection<CheckboxListItem> AddNewRPList { get; }

        /// <summary>
        /// Gets the AddNewRPsCommand property. This property notifies when it is changed.
        /// </summary>
        public Command AddNewRPsCommand { get; }
        #endregion
        #endregion
        /// <summary>
        /// Builds every collection and command up front. The lists stay empty until OnPageAppearing
        /// fills them, so bound pickers start empty.
        /// </summary>
        public PhotoDetailViewModel(IRestService service, IRoutingService routing)
            : base(routing)
        {
            _Service = service ?? Locator.Current.GetService<IRestService>();
            _Routing = routing ?? Locator.Current.GetService<IRoutingService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _DialogService = Locator.Current.GetService<IDialogService>();

            //--- Detail Page Section ---
            CategoryList = new ObservableCollection<DropDownListItem>();
            SubCategoryList = new ObservableCollection<DropDownListItem>();
            SubCategories = new ObservableCollection<subCatDisplay>();

            // The answer and count commands receive the tapped subCatDisplay as their parameter,
            // and they do nothing when given any other object.
            YesCommand = new Command(YesSelected);
            NoCommand = new Command(NoSelected);
            UnSafeMinusCommand = new Command(UnSafeMinusSelected);
            UnSafePlusCommand = new Command(UnSafePlusSelected);
            SafeMinusCommand = new Command(SafeMinusSelected);
            SafePlusCommand = new Command(SafePlusSelected);

            ObservationList = new ObservableCollection<DropDownListItem>();
            ObservationType = new ObservableCollection<RadioButtonListItem>();
            SeverityRatingList = new ObservableCollection<DropDownListItem>();
            ContributingFactorList = new ObservableCollection<DropDownListItem>();

            // AddRPCommand opens the party picker by passing defaultLoad false. Loads pass true
            // instead, which refreshes the list without leaving the main stack.
            AddRPCommand = new Command(async () => await ShowSelectedRPs(false));
            EditPhotoCommand = new Command(async () => await EditPhoto());
            UpdateCommand = new Command(async () => await Update());
            DeleteCommand = new Command(async () => await DeleteInspectionPhoto());
            CancelInspectionCommand = new Command(async () => await CancelInspection());

            //--- Responsible Parties Section ---
            AddMoreRPsCommand = new Command(async () => await AddMoreRPs());
            SearchRPsCommand = new Command(async () => await SearchRPs());
            RPList = new ObservableCollection<CheckboxListItem>();
            AcceptRPsCommand = new Command(async () => await AcceptRPs());
            CancelRPsCommand = new Command(async () => await CancelRPs());

            //--- Add Responible Parties Page ---
            AddNewRPList = new ObservableCollection<CheckboxListItem>();
            AddNewRPSearchCommand = new Command(async () => await SearchNewRPs());
            AddNewRPsCommand = new Command(async () => await AddNewRPs());

            this.CheckboxColor = _Variables.IsValvoToEHS ? CheckboxColor.Green : CheckboxColor.Red;
        }

        /// <summary>
        /// The parameterless form passes nulls, so both services come from the Splat locator.
        /// </summary>
        public PhotoDetailViewModel()
            : this(null, null) { }

        protected override async Task OnPageAppearing()
        {
            // IsBusy is cleared at the end even when nothing loads, for example on a later
            // appearance or when HasNetwork returns false. In that case the page keeps whatever it
            // showed before.
            IsBusy = true;

            //Only load the data if it hasnt already
            if (!_initialLoad)
            {
                //Need to check if there is connectivity first as well as check if the user wants to run with the internet off
                if (await _Variables.HasNetwork(true))
                {
                    // The severity and contributing factor lists are filled first because
                    // LoadSubCategory and LoadObservation pick their selected entries from them by
                    // value. Both loads append to their lists without clearing them first.
                    await LoadSeverityRating();
                    await LoadContributingFactors();
                    if (_Variables.CurrentJobType == 6) //Ad Hoc Observation Job Type
                    {
                        DetailOneIsVisible = true;
                        DetailTwoIsVisible = false;
                        IsNormalInspection = false;
                        IsAdHocInspection = true;
                        // The types are added before the observations so that LoadObservation can
                        // match the stored pf against a type's value.
                        LoadObservationTypes();
                        await LoadObservations();
                    }
                    else
                    {
                        IsNormalInspection = true;
                        IsAdHocInspection = false;
                        // Because _initialLoad is still false, the selections these loads make do
                        // not trigger OnPropertyChanged. The category, the subcategory list and
                        // the subcategory are therefore loaded here explicitly.
                        await LoadCategories();
                        // A c of "0" leaves the photo unassigned and hides both detail sections.
                        // Otherwise the subcategory is loaded only when s is also not "0".
                        if (PassedSelectedItem.c != "0")
                        {
                            await LoadCategory(PassedSelectedItem.c);
                            await LoadSubCategories(PassedSelectedItem.c);
                            if (PassedSelectedItem.s != "0")
                            {
                                // The second argument is built as s~ii, the same key
                                // LoadSubCategories gives each list entry. For example, s "12" and
                                // ii "0" give "12~0".
                                await LoadSubCategory(PassedSelectedItem.c, PassedSelectedItem.s + "~" + PassedSelectedItem.ii);
                                DetailOneIsVisible = true;
                            }
                            AddInstanceIsVisible = false;
                        }
                        else
                        {
                            DetailOneIsVisible = false;
                            DetailTwoIsVisible = false;
                        }
                    }

                    PhotoDesc = PassedSelectedItem.desc;

                    // Online, the photo's file value is passed to the service as the download
                    // location. Offline, it is read as a local file path.
                    if (_Variables.JobStat == "online")
                    {
                        if (PassedSelectedItem.PhotoBytes == null)
                        {
                            // The downloaded bytes are cached on the shared photo so later visits
                            // need no second download. A failed download leaves null, and then
                            // no image is shown.
                            PassedSelectedItem.PhotoBytes = await TryToGetByteArrayAsync();
                        }
                        CurrentImage = PassedSelectedItem.PhotoBytes;
                    }
                    else
                    {
                        if (PassedSelectedItem.PhotoBytes == null)
                        {
                            // The bytes are cached on the shared photo here as well, so the file
                            // is read only once per photo.
                            PassedSelectedItem.PhotoBytes = File.ReadAllBytes(PassedSelectedItem.file);
                        }
                        CurrentImage = PassedSelectedItem.PhotoBytes;
                    }
                    // The bytes are captured by the lambda, which opens a new stream over them
                    // each time the image loads.
                    if (CurrentImage != null)
                    {
                        byte[] imageBytes = CurrentImage;
                        InspPhotoFile = ImageSource.FromStream(() => new MemoryStream(imageBytes));
                    }
                    // Set only after a load that had a network, so later appearances skip loading
                    // and keep what the user has entered.
                    _initialLoad = true;
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Declared async void because the base signature returns void. The base call runs first,
        /// so bindings are notified before any reaction. Each branch sets further properties, which
        /// can re-enter this method; for example, the subcategory branch sets AddInstanceCb.
        /// </summary>
        protected override async void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            // Nothing reacts until the first load has finished, so values set while loading only
            // update bindings.
            if (_initialLoad)
            {
                if (propertyName == nameof(SelectedObservationType))
                {
                    if (SelectedObservationType != null)
                    {
                        // Positive observations need no severity, factor or parties, so those
                        // sections close. Any other type opens them and rebuilds the party list in
                        // place.
                        if (SelectedObservationType.Value == "P")
                        {
                            DetailTwoIsVisible = false;
                            IsNegativeObservation = false;
                            RPsIsVisible = false;
                        }
                        else
                        {
                            DetailTwoIsVisible = true;
                            IsNegativeObservation = true;
                            RPsIsVisible = true;
                            await ShowSelectedRPs(true);
                        }
                        IsObservationSelected = true;
                    }
                }
                else if (propertyName == nameof(IsNegativeObservation))
                {
                    // Only the switch to true is handled here. YesSelected sets it to false and
                    // hides the second section itself.
                    if (IsNegativeObservation == true)
                    {
                        RPsIsVisible = true;
                        await ShowSelectedRPs(true);
                    }
                }
                else if (propertyName == nameof(SelectedCategory))
                {
                    if (SelectedCategory != null)
                    {
                        // LoadSubCategories ends by selecting the entry that matches the passed
                        // photo. For a different category that entry is null, so the user must
                        // pick a subcategory again.
                        await LoadCategory(SelectedCategory.Value);
                        await LoadSubCategories(SelectedCategory.Value);
                    }
                }
                else if (propertyName == nameof(SelectedSubCategory))
                {
                    if (SelectedSubCategory != null)
                    {
                        // The subcategory value is the s~ii key, which LoadSubCategory splits to
                        // find the single row to edit.
                        await LoadSubCategory(SelectedCategory.Value, SelectedSubCategory.Value);
                        DetailOneIsVisible = true;
                        DetailTwoIsVisible = true;
                        // Showing the add instance checkbox and clearing it lets the user choose
                        // between editing this instance and adding another.
                        AddInstanceIsVisible = true;
                        AddInstanceCb = false;
                    }
                }
                else if (propertyName == nameof(SelectedObservation))
                {
                    if (SelectedObservation != null)
                    {
                        await LoadObservation();
                        DetailOneIsVisible = true;
                        DetailTwoIsVisible = true;
                    }
                }
                else if (propertyName == nameof(AddInstanceCb))
                {
                    // Ticking "add instance" blanks the answers and details, so the new instance
                    // starts empty. The severity is reset to the "-1" entry and the contributing
                    // factor to its "None" entry, whose value is empty.
                    if (AddInstanceCb == true)
                    {
                        foreach (subCatDisplay subCat in SubCategories)
                        {
                            subCat.i = "";
                            subCat.yb = "off";
                            subCat.nb = "off";
                            subCat.f = "0";
                            subCat.fc = "0";
                            subCat.p = "0";
                            subCat.pc = "0";
                        }
                        // The new instance also starts with no parties selected, so
                        // ShowSelectedRPs rebuilds the list with every box unticked.
                        SelectedSubContractorList = "";
                        await ShowSelectedRPs(true);

                        ImportantCb = false;
                        Comments = "";
                        ImmediatelyCorrectedCb = false;
                        SelectedSeverityRating = SeverityRatingList.FirstOrDefault(x => x.Value == "-1");
                        SelectedContributingFactor = ContributingFactorList.FirstOrDefault(x => x.Value == "");

                        DetailOneIsVisible = true;
                        DetailTwoIsVisible = false;
                    }
                    else
                    {
                        // Unticking reloads the stored comments and row from the source, replacing
                        // the blanked values.
                        await LoadCategory(SelectedCategory.Value);
                        await LoadSubCategory(SelectedCategory.Value, SelectedSubCategory.Value);
                        DetailOneIsVisible = true;
                        DetailTwoIsVisible = true;
                    }
                }
                else if (propertyName == nameof(CurrentImage2))
                {
                    // Marks the image as edited, so UpdatePhotoFile uploads it online and
                    // UpdatePhotoDesc writes it to a new local file offline. It then leaves the
                    // edit view for the main stack.
                    ImageEdited = true;
                    CurrentImage = CurrentImage2;
                    byte[] imageBytes = CurrentImage2;
                    InspPhotoFile = ImageSource.FromStream(() => new MemoryStream(imageBytes));
                    MainStackIsVisible = true;
                    EditPhotoIsVisible = false;
                    RPStackOneIsVisible = false;
                    RPStackTwoIsVisible = false;
                }
            }
        }

        #region --- Back Button Override Methods ---
        /// <summary>  
        /// this is overridden to disable or enable the hardware back button on Android as required
        /// </summary>
        protected async override Task OnBackButton(object source)
        {
            // The hardware back button closes the edit view if it is open. Otherwise it asks
            // whether to leave without saving.
            if (EditPhotoIsVisible == true)
            {
                await CancelEditPhoto();
            }
            else
            {
                await CancelInspection();
            }
        }
        #endregion

        #region --- Edit Photo Page ---
        /// <summary>  
        /// displays the edit photo page
        /// </summary>
        private async Task EditPhoto()
        {
            // The edit view works on CurrentImage2, and the edited bytes come back through that
            // property's change handler.
            CurrentImage2 = CurrentImage;

            EditPhotoIsVisible = true;
            MainStackIsVisible = false;
            RPStackOneIsVisible = false;
            RPStackTwoIsVisible = false;
        }

        /// <summary>  
        /// returns to the normal flow from edit photo page
        /// </summary>
        private async Task CancelEditPhoto()
        {
            // Leaves CurrentImage and ImageEdited untouched, so a cancelled edit saves nothing
            // new.
            EditPhotoIsVisible = false;
            MainStackIsVisible = true;
            RPStackOneIsVisible = false;
            RPStackTwoIsVisible = false;
        }
        #endregion

        #region --- Detail Publics ---
        /// <summary>  
        /// toggles the Yes button for a sub category item
        /// </summary>
        private void YesSelected(object selected)
        {
            //Get the selected sub category
            var item = selected as subCatDisplay;

            //if the item is null, there is nothing to do
            if (item == null)
            {
                return;
            }

            // Yes works as a toggle. An item already at "P" is cleared to no answer with both
            // buttons off. Anything else, including "F", becomes "P" with only yb on.
            if (item.i == "P")
            {
                item.i = "";
                item.yb = "off";
                item.nb = "off";
            }
            else
            {
                item.i = "P";
                item.yb = "on";
                item.nb = "off";
            }
            // Runs for both toggle directions, so even clearing a Yes hides the second detail
            // section.
            IsNegativeObservation = false;
            DetailOneIsVisible = true;
            DetailTwoIsVisible = false;
        }

        /// <summary>  
        /// toggles the No button for a sub category item
        /// </summary>
        private void NoSelected(object selected)
        {
            //Get the selected sub category
            var item = selected as subCatDisplay;

            //if the item is null, there is nothing to do
            if (item == null)
            {
                return;
            }

            // No toggles the same way using "F" and nb. Only turning it on marks the observation
            // negative, but the second section shows in both cases.
            if (item.i == "F")
            {
                item.i = "";
                item.yb = "off";
                item.nb = "off";
            }
            else
            {
                item.i = "F";
                item.yb = "off";
                item.nb = "on";
                IsNegativeObservation = true;
            }
            DetailOneIsVisible = true;
            DetailTwoIsVisible = true;
        }

        /// <summary>  
        /// reduces the value of unsafe because the -- button was pressed
        /// </summary>
        private void UnSafeMinusSelected(object selected)
        {
            //Get the selected sub category
            var item = selected as subCatDisplay;

            //if the item is null, there is nothing to do
            if (item == null)
            {
                return;
            }

            // Counts are stored as text and cannot go below zero: f "2" becomes "1", while "0"
            // stays "0". fc mirrors f because UpdateInspection checks fc.
            if (int.Parse(item.f) > 0)
            {
                item.f = (int.Parse(item.f) - 1).ToString();
                item.fc = item.f;
                IsNegativeObservation = true;
            }
        }

        /// <summary>  
        /// increments the value of unsafe because the ++ button was pressed
        /// </summary>
        private void UnSafePlusSelected(object selected)
        {
            //Get the selected sub category
            var item = selected as subCatDisplay;

            //if the item is null, there is nothing to do
            if (item == null)
            {
                return;
            }

            // No upper limit is enforced; for example, f "3" becomes "4". Raising the unsafe count
            // marks the observation negative and shows both sections.
            item.f = (int.Parse(item.f) + 1).ToString();
            item.fc = item.f;
            IsNegativeObservation = true;
            DetailOneIsVisible = true;
            DetailTwoIsVisible = true;
        }

        /// <summary>  
        /// reduces the value of safe because the -- button was pressed
        /// </summary>
        private void SafeMinusSelected(object selected)
        {
            //Get the selected sub category
            var item = selected as subCatDisplay;

            //if the item is null, there is nothing to do
            if (item == null)
            {
                return;
            }

            // Same floor at zero as the unsafe count, with pc mirroring p. The safe count never
            // changes IsNegativeObservation.
            if (int.Parse(item.p) > 0)
            {
                item.p = (int.Parse(item.p) - 1).ToString();
                item.pc = item.p;
            }
        }

        /// <summary>  
        /// increments the value of safe because the ++ button was pressed
        /// </summary>
        private void SafePlusSelected(object selected)
        {
            //Get the selected sub category
            var item = selected as subCatDisplay;

            //if the item is null, there is nothing to do
            if (item == null)
            {
                return;
            }

            // Shows both sections but, unlike UnSafePlusSelected, leaves IsNegativeObservation as
            // it is.
            item.p = (int.Parse(item.p) + 1).ToString();
            item.pc = item.p;
            DetailOneIsVisible = true;
            DetailTwoIsVisible = true;
        }

        /// <summary>  
        /// updates the data for the job picture
        /// </summary>
        private async Task Update()
        {
            // IsBusy is also cleared inside the save chain before it navigates back. This final
            // reset covers the paths that stay on the page, such as a failed validation or a
            // failed post.
            IsBusy = true;
            if (_Variables.CurrentJobType == 6)
            {
                await UpdateObservation();
            }
            else
            {
                await UpdateInspection();
            }
            IsBusy = false;
        }

        /// <summary>
        /// Updates an inspection
        /// </summary>
        /// <returns>Task</returns>
        private async Task UpdateInspection()
        {
            //Need to check if there is connectivity first as well as check if the user wants to run with the internet off
            if (await _Variables.HasNetwork(true))
            {
                // Without a chosen subcategory, UpdatePhoto goes straight to the description and
                // image step and no assignment changes.
                if (SelectedSubCategory != null)
                {
                    // The value s~ii splits into the subcategory id and the instance; for example,
                    // "12~2" gives "12" and "2".
                    SelectedSubCatId = SelectedSubCategory.Value.Split('~')[0];
                    ItemInstance = SelectedSubCategory.Value.Split('~')[1];

                    bool valid = true;
                    foreach (subCatDisplay sc in SubCategories)
                    {
                        // Job mode "0" requires a Yes or No on every row, and other modes require
                        // a nonzero p or fc. Each failing row shows its own alert, and any failure
                        // stops the save with nothing written.
                        if (_Variables.CurrentJobMode == "0")
                        {
                            if ((sc.yb == "off" && sc.nb == "off") || (sc.yb == null && sc.nb == null))
                            {
                                await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.YesNoAssignPhotoMsg, AppResources.BtnOkay);
                                valid = false;
                            }
                        }
                        else
                        {
                            if (sc.p == "0" && sc.fc == "0")
                            {
                                await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.PassFailAssignPhotoMsg, AppResources.BtnOkay);
                                valid = false;
                            }
                        }
                    }

                    // Moving a photo that already sits on a different subcategory needs
                    // confirmation, and cancelling saves nothing. Only the id is compared, so a
                    // change of instance alone needs no confirmation.
                    if (valid && PassedSelectedItem.s != "0" && PassedSelectedItem.s != SelectedSubCatId)
                    {
                        if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.InspChangeRemovePhotoMsg, AppResources.BtnOkay, AppResources.BtnCancel))
                        {
                            await UpdatePhoto();
                        }
                    }
                    else if (valid)
                    {
                        await UpdatePhoto();
                    }
                }
                else
                {
                    await UpdatePhoto();
                }
            }
        }

        /// <summary>
        /// Updates an observation.
        /// </summary>
        /// <returns>Task</returns>
        private async Task UpdateObservation()
        {
            if (SelectedObservation != null)
            {
                // The observation key is cid~scid~ii. "0~0~-1" is the Create New Observation
                // entry; its ids are filled in by the server online or by InsertUpdateObsOffline
                // offline.
                string[] obs = SelectedObservation.Value.Split('~');
                SelectedCatId = obs[0];
                SelectedSubCatId = obs[1];
                ItemInstance = obs[2];

                ObservableCollection<jobobs> Observations = new ObservableCollection<jobobs>();
                jobobs Observation = new jobobs();
                Observation.cid = SelectedCatId;
                Observation.scid = SelectedSubCatId;
                Observation.ii = ItemInstance;
                Observation.pf = SelectedObservationType.Value;
                Observation.obs = DescribeObservation;
                Observation.rec = EnterRecommendation;
                if (ImmediatelyCorrectedCb == true)
                {
                    Observation.ic = "Y";
                }
                else
                {
                    Observation.ic = "N";
                }

                // Only negative observations keep a severity and a contributing factor. A missing
                // selection is sent as an empty string rather than null.
                if (SelectedObservationType.Value == "F")
                {
                    if (SelectedSeverityRating != null)
                    {
                        Observation.sr = SelectedSeverityRating.Value;
                    }
                    else
                    {
                        Observation.sr = "";
                    }
                    if (SelectedContributingFactor != null)
                    {
                        Observation.cf = SelectedContributingFactor.Value;
                    }
                    else
                    {
                        Observation.cf = "";
                    }
                }
                else
                {
                    Observation.sr = "";
                    Observation.cf = "";
                }

                Observation.scl = SelectedSubContractorList;

                Observations.Add(Observation);

                if (_Variables.JobStat == "online")
                {
                    // The one-item list is sent as JSON. A null reply means the post failed and
                    // was reported, so nothing local is written and the page stays open.
                    List<jobobs> rtnObs = await TryToUpdateObs(Observations);
                    if (rtnObs != null)
                    {
                        // The first returned record carries the ids the server returns, and they
                        // become the fields used to link the photo.
                        SelectedCatId = rtnObs[0].cid;
                        SelectedSubCatId = rtnObs[0].scid;
                        ItemInstance = rtnObs[0].ii;

                        //Update offline db
                        await InsertUpdateObsOfflineAfterSave(Observation);
                        await UpdatePhotoDesc();
                    }
                }
                else
                {
                    // Offline, the ids for a new observation are generated locally, and that
                    // method also saves the description.
                    await InsertUpdateObsOffline(Observation);
                }
            }
            else
            {
                // With no observation chosen, only the description and image are saved.
                await UpdatePhotoDesc();
            }
        }

        /// <summary>
        /// Doubles single quotes so a text value can be placed inside a SQL string literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Null stays null; for example, it's becomes it''s.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Reads an integer text value so it can be placed in a SQL statement as a number literal.
        /// </summary>
        private static string SqlInt(string value)
        {
            // NumberStyles.Integer allows surrounding white space and a leading sign. So " 7"
            // gives "7", "-1" stays "-1" and "007" gives "7", while "1.5" or an empty value throws
            // FormatException before the statement is built.
            return long.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Part of Update Observation Offline after the online save worked to update the offline tables.
        /// </summary>
        /// <param name="jo">The jobobs object</param>
        private async Task InsertUpdateObsOfflineAfterSave(jobobs jo)
        {
            // Any exception here is caught and dropped, so the method always returns normally. The
            // server copy has already been saved by this point.
            try
            {
                ArrayList queries = new ArrayList();
                string yb = "off";
                string nb = "off";
                string pc = "0";
                string fc = "0";
                // A positive observation is stored as Yes with p 1 and f 0, and a negative one as
                // No with p 0 and f 1. op and of receive the same counts.
                if (SelectedObservationType.Value == "P")
                {
                    yb = "on";
                    nb = "off";
                    pc = "1";
                    fc = "0";
                }
                else
                {
                    yb = "off";
                    nb = "on";
                    pc = "0";
                    fc = "1";
                }
                // Ids 0, 0 and -1 mark a new observation, which needs a row inserted. Any other
                // ids update the existing row found by job, s and ii.
                if (jo.cid == "0" && jo.scid == "0" && jo.ii == "-1")
                {
                    // The row takes the server's ids from the fields. ic keeps the description and
                    // the recommendation joined with "~", which is the form LoadObservation splits
                    // back apart.
                    queries.Add("INSERT INTO jobsubcat(mj, s, c, n, i, pi, j, jc, yb, nb, p, f, op, of, m, t, u, ic, iv, ip, scl, udfOne, udfTwo, ii, im) VALUES(" +
                            _Variables.CurrentJobId.ToString() + "," + SqlInt(SelectedSubCatId) + ", " + SqlInt(SelectedCatId) + ", '', '" + EscapeSql(SelectedObservationType.Value) + "', '" + EscapeSql(SelectedObservationType.Value) + "', " +
                            _Variables.CurrentJobId.ToString() + ", " + SqlInt(SelectedCatId) + ", '" + yb + "', '" + nb + "', " + pc + ", " + fc + ", " + pc + ", " + fc + ", 1, 0, 'N', '" +
                            EscapeSql(DescribeObservation) + "~" + EscapeSql(EnterRecommendation) + "', '" + EscapeSql(jo.ic) + "', '" + EscapeSql(jo.sr) + "', '" + EscapeSql(jo.scl) + "', '" + EscapeSql(jo.cf) + "', '', " + SqlInt(ItemInstance) + ", 0)");
                }
                else
                {
                    queries.Add("UPDATE jobsubcat SET i = '" + EscapeSql(jo.pf) + "', yb = '" + yb + "', nb = '" + nb + "', p = " + pc + ", f = " + fc + ", ic = '" + EscapeSql(jo.obs) + "~" + EscapeSql(jo.rec) + "', iv = '" + EscapeSql(jo.ic) + "', ip = '" + EscapeSql(jo.sr) + "', " +
                                "scl = '" + EscapeSql(jo.scl) + "', udfOne = '" + EscapeSql(jo.cf) + "', udfTwo = '', im = '0' WHERE mj = " + _Variables.CurrentJobId.ToString() + " and s = " + SqlInt(jo.scid) + " and ii = " + SqlInt(jo.ii));
                }

                if (queries.Count > 0)
                {
                    // All statements are passed to App.Database.ExecuteTrans in one call.
                    await App.Database.ExecuteTrans(queries);
                    queries = new ArrayList();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Part of Update/Create Observation Offline after we generate the correct ids/instance to save.
        /// </summary>
        /// <param name="jo">The jobobs object</param>
        private async Task InsertUpdateObsOffline(jobobs jo)
        {
            // catId and subCatId start at 0 and instance at 1. Those values are used when the
            // lookups below find nothing.
            ArrayList queries = new ArrayList();
            int catId = 0;
            int subCatId = 0;
            int instance = 1;

            string yb = "off";
            string nb = "off";
            string pc = "0";
            string fc = "0";
            if (SelectedObservationType.Value == "P")
            {
                yb = "on";
                nb = "off";
                pc = "1";
                fc = "0";
            }
            else
            {
                yb = "off";
                nb = "on";
                pc = "0";
                fc = "1";
            }
            if (jo.cid == "0" && jo.scid == "0" && jo.ii == "-1")
            {
                // Among the Adhoc categories, the one whose s is 1 is taken for positive
                // observations and the one whose s is 2 for negative ones. The loop keeps the last
                // match in name order.
                List<cat> cat = await App.Database.QueryCatTable("SELECT c, n, r, i, s FROM cat WHERE r = 'Adhoc' ORDER BY n", Array.Empty<object>());
                foreach (cat c in cat)
                {
                    if (SelectedObservationType.Value == "P" && c.s == 1)
                    {
                        catId = c.c;
                    }
                    else if (SelectedObservationType.Value == "F" && c.s == 2)
                    {
                        catId = c.c;
                    }
                }
                // The last subcategory returned for that category becomes the observation's
                // subcategory.
                List<subcat> sublst = await App.Database.QuerySubCatTable("SELECT s FROM subcat WHERE c = ?", new object[] { catId.ToString() });
                foreach (subcat sc in sublst)
                {
                    subCatId = sc.s;
                }
                // Takes the newest row of this job and category by rowid and numbers the new row
                // after it. A latest ii of 3 gives 4, and no row leaves 1.
                List<jobsubcat> jslt = await App.Database.QueryJobSubCatTable("SELECT ii FROM jobsubcat WHERE mj = ? and c = ? ORDER BY rowid DESC LIMIT 1", new object[] { _Variables.CurrentJobId.ToString(), catId.ToString() });
                foreach (jobsubcat js in jslt)
                {
                    instance = js.ii + 1;
                }

                queries.Add("INSERT INTO jobsubcat(mj, s, c, n, i, pi, j, jc, yb, nb, p, f, op, of, m, t, u, ic, iv, ip, scl, udfOne, udfTwo, ii, im) VALUES(" +
                    _Variables.CurrentJobId.ToString() + "," + subCatId.ToString() + ", " + catId.ToString() + ", '', '" + SelectedObservationType.Value + "', '" + SelectedObservationType.Value + "', " +
                    _Variables.CurrentJobId.ToString() + ", " + catId.ToString() + ", '" + yb + "', '" + nb + "', " + pc + ", " + fc + ", " + pc + ", " + fc + ", 1, 0, 'N', '" +
                    EscapeSql(DescribeObservation) + "~" + EscapeSql(EnterRecommendation) + "', '" + EscapeSql(jo.ic) + "', '" + EscapeSql(jo.sr) + "', '" + EscapeSql(jo.scl) + "', '" + EscapeSql(jo.cf) + "', '', " + instance.ToString() + ", 0)");
                // Only the subcategory and instance are stored back for the photo link.
                // SelectedCatId keeps its earlier value.
                SelectedSubCatId = subCatId.ToString();
                ItemInstance = instance.ToString();
            }
            else
            {
                queries.Add("UPDATE jobsubcat SET i = '" + EscapeSql(jo.pf) + "', yb = '" + yb + "', nb = '" + nb + "', p = " + pc + ", f = " + fc + ", ic = '" + EscapeSql(jo.obs) + "~" + EscapeSql(jo.rec) + "', iv = '" + EscapeSql(jo.ic) + "', ip = '" + EscapeSql(jo.sr) + "', " +
                            "scl = '" + EscapeSql(jo.scl) + "', udfOne = '" + EscapeSql(jo.cf) + "', udfTwo = '', im = '0' WHERE mj = " + _Variables.CurrentJobId.ToString() + " and s = " + SqlInt(jo.scid) + " and ii = " + SqlInt(jo.ii));
            }

            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }

            await UpdatePhotoDesc(); //Always need to call this as it calls the Update photo description
        }

        /// <summary>  
        /// Updates the inspection photo.
        /// </summary>
        private async Task UpdatePhoto()
        {
            // A new instance is created only when the add instance box is ticked and both a
            // category and a subcategory are chosen. Every other case goes straight to the
            // description step.
            if (SelectedCategory != null && SelectedSubCategory != null && AddInstanceCb == true)
            {
                int instance = 0;
                if (_Variables.JobStat == "online")
                {
                    // The server creates the instance first. A null reply means that step failed,
                    // so nothing else is saved and the page stays open.
                    string rtnStatus = await TryToCreateSubCatInstance();
                    if (rtnStatus != null)
                    {
                        // The server's reply becomes the instance used to link the photo, while
                        // the local copy below numbers its row from the local table.
                        ItemInstance = rtnStatus;
                        instance = 0;
                        // The newest local row for this job, subcategory and category gives the
                        // next number: a latest ii of 2 gives 3, and no row leaves 0.
                        foreach (jobsubcat js in await App.Database.QueryJobSubCatTable("SELECT ii FROM jobsubcat WHERE mj = ? and s = ? and c = ? ORDER BY rowid DESC LIMIT 1", new object[] { _Variables.CurrentJobId.ToString(), SelectedSubCatId, SelectedCategory.Value }))
                        {
                            instance = js.ii + 1;
                        }

                        ArrayList queries = new ArrayList();
                        // Copies one existing row of the subcategory, with its answers, counts and
                        // text blanked, under the new instance number. With no source row, nothing
                        // is inserted.
                        queries.Add("INSERT INTO jobsubcat SELECT mj, s, c, '', '', '', j, jc, '', '', 0, 0, 0, 0, m, t, '', '', '', '', 0, '', '', '', " +
                            instance.ToString() + ", 0 FROM jobsubcat WHERE mj = " + _Variables.CurrentJobId + " and s = " + SqlInt(SelectedSubCatId) + " and c = " + SqlInt(SelectedCategory.Value) + " LIMIT 1");
                        if (queries.Count > 0)
                        {
                            await App.Database.ExecuteTrans(queries);
                            queries = new ArrayList();
                        }

                        await UpdatePhotoDesc();
                    }
                }
                else
                {
                    instance = 0;
                    foreach (jobsubcat js in await App.Database.QueryJobSubCatTable("SELECT ii FROM jobsubcat WHERE mj = ? and s = ? and c = ? ORDER BY rowid DESC LIMIT 1", new object[] { _Variables.CurrentJobId.ToString(), SelectedSubCatId, SelectedCategory.Value }))
                    {
                        instance = js.ii + 1;
                    }

                    ArrayList queries = new ArrayList();
                    queries.Add("INSERT INTO jobsubcat SELECT mj, s, c, '', '', '', j, jc, '', '', 0, 0, 0, 0, m, t, '', '', '', '', 0, '', '', '', " +
                        instance.ToString() + ", 0 FROM jobsubcat WHERE mj = " + _Variables.CurrentJobId + " and s = " + SqlInt(SelectedSubCatId) + " and c = " + SqlInt(SelectedCategory.Value) + " LIMIT 1");
                    if (queries.Count > 0)
                    {
                        await App.Database.ExecuteTrans(queries);
                        queries = new ArrayList();
                    }

                    // Offline, the local number is also the instance the photo is linked to.
                    ItemInstance = instance.ToString();

                    await UpdatePhotoDesc();
                }
            }
            else
            {
                await UpdatePhotoDesc();
            }
        }

        /// <summary>
        /// Saves the photo description, online or in the offline tables.
        /// </summary>
        private async Task UpdatePhotoDesc()
        {
            // Online, the description is posted first and UpdatePhotoFile continues the chain.
            // Offline, the statements below are followed by UpdateSubCat.
            if (_Variables.JobStat == "online")
            {
                await TryToUpdatePicture();

                //Call update phot.
                await UpdatePhotoFile();
            }
            else
            {
                ArrayList queries = new ArrayList();
                // Marks the job with u 'Y'. The photo row gets its description, plus s and ii from
                // the shared fields, and p and f get fixed values.
                queries.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                queries.Add("UPDATE jobpics SET d = '" + PhotoDesc.Replace("'", "''") + "', p = 'na', f = 'Y', s = " + SqlInt(SelectedSubCatId) + ", ii = " + SqlInt(ItemInstance) + " WHERE r =" + SqlInt(PassedSelectedItem.jobRecId));

                if (ImageEdited == true)
                {
                    // Finds a free name of the form new_N.jpg in the app folder. If new_0 and
                    // new_1 exist, the loop checks new_0 twice, then new_1, and settles on new_2.
                    string filePath = _Variables.GetFolderPath() + "new_0.jpg";
                    int i = 0;
                    while (System.IO.File.Exists(filePath))
                    {
                        filePath = _Variables.GetFolderPath() + "new_" + i.ToString() + ".jpg";
                        i++;
                    }

                    // The edited bytes are written to that file, and its path replaces the photo
                    // row's n value.
                    File.WriteAllBytes(filePath, CurrentImage);
                    queries.Add("UPDATE jobpics SET n = '" + EscapeSql(filePath) + "' WHERE r =" + SqlInt(PassedSelectedItem.jobRecId));
                }

                if (queries.Count > 0)
                {
                    await App.Database.ExecuteTrans(queries);
                    queries = new ArrayList();
                }

                // Runs for observation jobs too. When SubCategories is empty, no row statements
                // are added and the method only goes back.
                await UpdateSubCat();
            }
        }

        /// <summary>
        /// Online continuation of UpdatePhotoDesc. It uploads the image first if it was edited,
        /// then links the photo or goes back.
        /// </summary>
        private async Task UpdatePhotoFile()
        {
            if (ImageEdited == true)
            {
                string rtnStr = await TryToUpdatePhoto();
                // Only an "ok" reply, in any letter case, continues. The empty reply of a failed
                // upload shows nothing further, and the page stays open.
                if (rtnStr.ToLower() == "ok")
                {
                    //should only be okayed if they aren't assigning a picture, otherwise call batch updates for the other ones.
                    if (SelectedSubCatId != "0")
                    {
                        await UpdatePhotoSubCat();
                    }
                    else
                    {
                        PhotoViewModel.reloadPhotos = true;
                        IsBusy = false;
                        await Routing.GoBack();
                    }
                }
                else
                {
                    // Any other reply may carry a message between the first "!" and the first "*";
                    // for example, "x!Limit reached*" shows "Limit reached" and offers the upgrade
                    // page. Math.Max keeps the length at zero when "*" comes first, which gives an
                    // empty message. Without both markers, nothing is shown.
                    int fst = rtnStr.IndexOf("!");
                    int scd = rtnStr.IndexOf("*");
                    if (fst > -1 && scd > -1)
                    {
                        if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.UpgradeFullVersionTitle + "?", rtnStr.Substring(fst + 1, Math.Max(0, scd - fst - 1)), AppResources.BtnUpgrade, AppResources.BtnCancel))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new InAppUpgradePage());
                        }
                    }
                }
            }
            else
            {
                if (SelectedSubCatId != "0")
                {
                    await UpdatePhotoSubCat();
                }
                else
                {
                    PhotoViewModel.reloadPhotos = true;
                    IsBusy = false;
                    await Routing.GoBack();
                }
            }
        }

        /// <summary>
        /// Links the picture to SelectedSubCatId and ItemInstance on the server; a failure there is
        /// reported, but the chain continues. Ad hoc jobs then go back, while other jobs write
        /// their subcategory rows through UpdateSubCat.
        /// </summary>
        private async Task UpdatePhotoSubCat()
        {
            await TryToUpdatePictureSubCatIdv();
            if (_Variables.CurrentJobType == 6)
            {
                PhotoViewModel.reloadPhotos = true;
                IsBusy = false;
                await Routing.GoBack();
            }
            else
            {
                await UpdateSubCat();
            }
        }

        /// <summary>
        /// Copies the page's shared values onto every loaded row and writes each row to the local
        /// table. Online, it also posts the rows to the server, and in both cases it then goes
        /// back.
        /// </summary>
        private async Task UpdateSubCat()
        {
            double totalSafes = 0;
            double totalUnsafes = 0;
            ArrayList queries = new ArrayList();
            foreach (subCatDisplay sc in SubCategories)
            {
                // A real ItemInstance moves each row to that instance, so a new instance saves
                // under its own number. "-1" keeps each row's own ii.
                if ((ItemInstance != sc.ii) && (ItemInstance != "-1"))
                {
                    sc.ii = ItemInstance;
                }

                if (ImportantCb == true)
                {
                    sc.im = "1";
                }
                else
                {
                    sc.im = "0";
                }
                // Single quotes are removed from the comment rather than doubled, so "it's" is
                // stored as "its". The other text values go through EscapeSql below.
                sc.ic = Comments.Replace("'", "");
                if (ImmediatelyCorrectedCb == true)
                {
                    sc.iv = "Y";
                }
                else
                {
                    sc.iv = "N";
                }
                // A missing severity leaves ip unchanged.
                if (SelectedSeverityRating != null)
                {
                    sc.ip = SelectedSeverityRating.Value;
                }
                if (SelectedContributingFactor != null)
                {
                    sc.udfOne = SelectedContributingFactor.Value;
                }
                sc.scl = SelectedSubContractorList;
                // Rows with m "1" are saved by their counts, and only when one of p, f, opc or ofc
                // is above zero. All four are parsed as integers.
                if (sc.m == "1")
                {
                    if (int.Parse(sc.p) > 0 || int.Parse(sc.f) > 0 || int.Parse(sc.opc) > 0 || int.Parse(sc.ofc) > 0)
                    {
                        totalSafes += int.Parse(sc.p);
                        totalUnsafes += int.Parse(sc.f);

                        queries.Add("UPDATE jobsubcat SET i = '', yb = 'off', nb = 'off', p = " + SqlInt(sc.p) + ", f = " + SqlInt(sc.f) + ", ic = '" + EscapeSql(sc.ic) + "', iv = '" + EscapeSql(sc.iv) + "', ip = '" + EscapeSql(sc.ip) + "', scl = '" + EscapeSql(sc.scl) + "', " +
                                "udfOne = '" + EscapeSql(sc.udfOne) + "', udfTwo = '" + EscapeSql(sc.udfTwo) + "', im = '" + EscapeSql(sc.im) + "' WHERE mj = " + _Variables.CurrentJobId.ToString() + " and s = " + SqlInt(sc.s) + " and ii = " + SqlInt(sc.ii));
                        if (_Variables.JobStat == "offline")
                        {
                            queries.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                        }
                        else
                        {
                            // Online, the stored counts op and of are set to the new counts.
                            // Offline, the job is marked with u 'Y' instead.
                            queries.Add("UPDATE jobsubcat SET op = " + SqlInt(sc.p) + ", of = " + SqlInt(sc.f) + " WHERE mj = " + _Variables.CurrentJobId.ToString() + " and s = " + SqlInt(sc.s) + " and ii = " + SqlInt(sc.ii));
                        }
                    }
                }

                // A Yes is written as i 'P' with p 1 and f 0. Otherwise, when No is off but the
                // answer as loaded was "F", the answer has been cleared, and the row is blanked
                // with p and f of -1.
                if (sc.yb == "on")
                {
                    queries.Add("UPDATE jobsubcat SET i = 'P', yb = '" + EscapeSql(sc.yb) + "', nb = '" + EscapeSql(sc.nb) + "', p = 1, f = 0, ic = '" + EscapeSql(sc.ic) + "', iv = '" + EscapeSql(sc.iv) + "', ip = '" + EscapeSql(sc.ip) + "', scl = '" + EscapeSql(sc.scl) + "', " +
                            "udfOne = '" + EscapeSql(sc.udfOne) + "', udfTwo = '" + EscapeSql(sc.udfTwo) + "', im = '" + EscapeSql(sc.im) + "' WHERE mj = " + _Variables.CurrentJobId.ToString() + " and s = " + SqlInt(sc.s) + " and ii = " + SqlInt(sc.ii));
                    if (_Variables.JobStat == "offline")
                    {
                        queries.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                    }
                    totalSafes = totalSafes + 1;
                }
                else if ((sc.nb == "off") && (sc.pi == "F"))
                {
                    queries.Add("UPDATE jobsubcat SET i = '', yb = 'off', nb = 'off', p = -1, f = -1, ic = '" + EscapeSql(sc.ic) + "', iv = '" + EscapeSql(sc.iv) + "', ip = '" + EscapeSql(sc.ip) + "', scl = '" + EscapeSql(sc.scl) + "', " +
                            "udfOne = '" + EscapeSql(sc.udfOne) + "', udfTwo = '" + EscapeSql(sc.udfTwo) + "', im = '" + EscapeSql(sc.im) + "' WHERE mj = " + _Variables.CurrentJobId.ToString() + " and s = " + SqlInt(sc.s) + " and ii = " + SqlInt(sc.ii));
                    if (_Variables.JobStat == "offline")
                    {
                        queries.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                    }
                }

                // This No check runs independently of the Yes check above. A No row is written as
                // 'F' with p 0 and f 1, and a row loaded as "P" whose Yes is now off is blanked in
                // the same way.
                if (sc.nb == "on")
                {
                    queries.Add("UPDATE jobsubcat SET i = 'F', yb = '" + EscapeSql(sc.yb) + "', nb = '" + EscapeSql(sc.nb) + "', p = 0, f = 1, ic = '" + EscapeSql(sc.ic) + "', iv = '" + EscapeSql(sc.iv) + "', ip = '" + EscapeSql(sc.ip) + "', scl = '" + EscapeSql(sc.scl) + "', " +
                            "udfOne = '" + EscapeSql(sc.udfOne) + "', udfTwo = '" + EscapeSql(sc.udfTwo) + "', im = '" + EscapeSql(sc.im) + "' WHERE mj = " + _Variables.CurrentJobId.ToString() + " and s = " + SqlInt(sc.s) + " and ii = " + SqlInt(sc.ii));
                    if (_Variables.JobStat == "offline")
                    {
                        queries.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                    }
                    totalUnsafes = totalUnsafes + 1;
                }
                else if ((sc.yb == "off") && (sc.pi == "P"))
                {
                    queries.Add("UPDATE jobsubcat SET i = '', yb = 'off', nb = 'off', p = -1, f = -1, ic = '" + EscapeSql(sc.ic) + "', iv = '" + EscapeSql(sc.iv) + "', ip = '" + EscapeSql(sc.ip) + "', scl = '" + EscapeSql(sc.scl) + "', " +
                        "udfOne = '" + EscapeSql(sc.udfOne) + "', udfTwo = '" + EscapeSql(sc.udfTwo) + "', im = '" + EscapeSql(sc.im) + "' WHERE mj = " + _Variables.CurrentJobId.ToString() + " and s = " + SqlInt(sc.s) + " and ii = " + SqlInt(sc.ii));
                    if (_Variables.JobStat == "offline")
                    {
                        queries.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                    }
                }
            }

            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }

            // Online, the full row list and the category comments are then posted. Both branches
            // flag the photo list for reload and go back.
            if (_Variables.JobStat == "online")
            {
                await TryToUpdateSubCatJobType();

                PhotoViewModel.reloadPhotos = true;
                IsBusy = false;
                await Routing.GoBack();
            }
            else
            {
                PhotoViewModel.reloadPhotos = true;
                IsBusy = false;
                await Routing.GoBack();
            }
        }

        /// <summary>  
        /// deletes a job inspection picture
        /// </summary>
        private async Task DeleteInspectionPhoto()
        {
            // Nothing happens unless the user confirms.
            if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.DeletePhotoConfirmTitle, AppResources.DeletePhotoConfirmMsg, AppResources.BtnDeletePhoto, AppResources.BtnCancel))
            {
                IsBusy = true;
                if (_Variables.JobStat == "online")
                {
                    string rtnVal = await TryToDeletePicture();
                    IsBusy = false;
                    // An empty reply, which is also what a failed post returns, keeps the page
                    // open. Any other reply is taken as done.
                    if (rtnVal != "")
                    {
                        PhotoViewModel.reloadPhotos = true;
                        IsBusy = false;
                        await Routing.GoBack();
                    }
                }
                else
                {
                    ArrayList queries = new ArrayList();
                    queries.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                    // Offline, the photo row is only flagged with del 1, not removed, and the job
                    // is marked with u 'Y'.
                    queries.Add("UPDATE jobpics SET del = 1 WHERE r = " + SqlInt(PassedSelectedItem.jobRecId));
                    if (queries.Count > 0)
                    {
                        await App.Database.ExecuteTrans(queries);
                        queries = new ArrayList();
                    }

                    PhotoViewModel.reloadPhotos = true;
                    IsBusy = false;
                    await Routing.GoBack();
                }
            }
        }

        /// <summary>  
        /// cancels the job inspection photo of the job and returns to the job
        /// </summary>
        private async Task CancelInspection()
        {
            if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.ConfirmCancelTitle, AppResources.ConfirmCancelMsg, AppResources.BtnOkay, AppResources.BtnNo))
            {
                // Clearing _initialLoad makes the next appearance reload from the source, which
                // drops unsaved edits.
                _initialLoad = false;
                PhotoViewModel.reloadPhotos = true;
                IsBusy = false;
                await Routing.GoBack();
            }
        }

        /// <summary>
        /// Load the observations types into a RadioButton
        /// </summary>
        private void LoadObservationTypes()
        {
            //If the list contains something, we already loaded data, just leave
            if (ObservationType.Count > 0)
            {
                return;
            }

            // Negative is added first and starts checked, so FirstOrDefault in LoadObservation
            // picks it for a new observation. The Count check above keeps repeated calls from
            // adding the pair twice.
            ObservationType.Add(new RadioButtonListItem() { Value = "F", Color = RadioButtonColor.Red, Label = "Negative", IsChecked = true });
            ObservationType.Add(new RadioButtonListItem() { Value = "P", Color = RadioButtonColor.Blue, Label = "Positive" });
        }

        /// <summary>
        /// Loads the observations into the dropdown so the user can select one or create a new one.
        /// </summary>
        private async Task LoadObservations()
        {
            try
            {
                List<jobobs> Observations;

                // Online, the observations come from the service. Offline, the job's local rows
                // are read with their columns renamed to jobobs fields, newest instance first.
                if (_Variables.JobStat == "online")
                {
                    ObservationList.Clear();
                    Observations = await TryToGetObservations();
                }
                else
                {
                    ObservationList.Clear();
                    Observations = await App.Database.QueryJobObsTable("SELECT '0' AS jcid, jobsubcat.c AS cid, jobsubcat.s AS scid, jobsubcat.ii, jobsubcat.ic AS obs, jobsubcat.i AS pf, jobsubcat.iv AS ic, jobsubcat.ip AS sr, jobsubcat.udfOne AS cf, jobsubcat.scl FROM jobsubcat WHERE jobsubcat.mj = ? ORDER BY jobsubcat.ii DESC", new object[] { _Variables.CurrentJobId.ToString() });
                }

                // The first entry always offers a new observation under the key "0~0~-1".
                DropDownListItem d = new DropDownListItem();
                d.Value = "0~0~-1";
                d.Text = "Create New Observation";
                ObservationList.Add(d);

                foreach (jobobs obs in Observations)
                {
                    d = new DropDownListItem();
                    // Each entry's key is cid~scid~ii. Its text is obsd, or the part of obs before
                    // the first "~" when obs holds a description and a recommendation.
                    d.Value = obs.cid + "~" + obs.scid + "~" + obs.ii;
                    d.Text = obs.obsd;
                    if (obs.obs.Contains("~"))
                    {
                        string[] str = obs.obs.Split('~');
                        d.Text = str[0];
                    }
                    ObservationList.Add(d);
                }
                //Only set our dropdown to the item in the list if the value matches the value of the passed observation (when the user is normally opening/editing an existing observation)
                SelectedObservation = ObservationList.FirstOrDefault(x => x.Value == PassedSelectedItem.c + "~" + PassedSelectedItem.s + "~" + PassedSelectedItem.ii);
                //If we had a match, we load the values
                if (SelectedObservation != null)
                {
                    // While loading, _initialLoad is false, so the selection above does not
                    // trigger OnPropertyChanged, and the details are loaded here instead. Any
                    // exception in this method ends it silently with the list as built so far.
                    await LoadObservation();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called when the user selects an observation dropdown item to populate the fields with data from the database (if online we load online data, only sub contractors always loaded from db).
        /// </summary>
        private async Task LoadObservation()
        {
            try
            {
                // The create entry resets every field to a blank negative observation. The lookup
                // below still runs, but fields change only if some row's scid and ii match the
                // key.
                if (SelectedObservation.Value == "0~0~-1")
                {
                    IsObservationSelected = true;
                    // Selects the first type, which is negative.
                    SelectedObservationType = ObservationType.FirstOrDefault();
                    DescribeObservation = "";
                    EnterRecommendation = "";
                    ImmediatelyCorrectedCb = false;
                    SelectedSeverityRating = SeverityRatingList.FirstOrDefault();
                    SelectedContributingFactor = ContributingFactorList.FirstOrDefault();
                    SelectedSubContractorList = "";
                }

                // The observations are fetched again rather than reused from LoadObservations. An
                // empty or failed fetch returns with the fields as they were.
                List<jobobs> Observations;
                if (_Variables.JobStat == "online")
                {
                    Observations = await TryToGetObservations();
                    if (Observations == null || Observations.Any() == false)
                    {
                        return;
                    }
                }
                else
                {
                    Observations = await App.Database.QueryJobObsTable("SELECT '0' AS jcid, jobsubcat.c AS cid, jobsubcat.s AS scid, jobsubcat.ii, jobsubcat.ic AS obs, jobsubcat.i AS pf, jobsubcat.iv AS ic, jobsubcat.ip AS sr, jobsubcat.udfOne AS cf, jobsubcat.scl FROM jobsubcat WHERE jobsubcat.mj = ? ORDER BY jobsubcat.ii DESC", new object[] { _Variables.CurrentJobId.ToString() });
                    if (Observations == null || Observations.Any() == false)
                    {
                        return;
                    }
                }

                // Rows are matched on the second and third parts of the key, scid and ii; cid is
                // not compared.
                string[] selectedObs = SelectedObservation.Value.Split('~');
                foreach (jobobs obs in Observations)
                {
                    if (obs.scid == selectedObs[1] && obs.ii == selectedObs[2])
                    {
                        IsObservationSelected = true;
                        SelectedObservationType = ObservationType.FirstOrDefault(x => x.Value == obs.pf);
                        DescribeObservation = obs.obs;
                        EnterRecommendation = obs.rec;
                        // An obs holding "~" splits into both fields; for example, "Loose rail~Fix
                        // rail" gives "Loose rail" and "Fix rail". Without "~", rec is used as it
                        // is.
                        if (obs.obs.Contains("~"))
                        {
                            string[] splt = obs.obs.Split('~');
                            DescribeObservation = splt[0];
                            EnterRecommendation = splt[1];
                        }
                        if (obs.ic == "Y")
                        {
                            ImmediatelyCorrectedCb = true;
                        }
                        else
                        {
                            ImmediatelyCorrectedCb = false;
                        }
                        // FirstOrDefault gives null when the stored value matches no entry, which
                        // leaves that picker empty.
                        SelectedSeverityRating = SeverityRatingList.FirstOrDefault(x => x.Value == obs.sr);
                        SelectedContributingFactor = ContributingFactorList.FirstOrDefault(x => x.Value == obs.cf);

                        //Sub Contractors
                        SelectedSubContractorList = obs.scl;

                        // Applies the same rule as the SelectedObservationType branch of
                        // OnPropertyChanged, here also during loading, when that branch is
                        // inactive.
                        if (SelectedObservationType.Value == "P")
                        {
                            DetailTwoIsVisible = false;
                            IsNegativeObservation = false;
                            RPsIsVisible = false;
                        }
                        else
                        {
                            DetailTwoIsVisible = true;
                            IsNegativeObservation = true;
                            RPsIsVisible = true;
                            await ShowSelectedRPs(true);
                        }
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>  
        /// loads the list of all categories in the database for online and offline
        /// depending on connection availability.
        /// </summary>
        private async Task LoadCategories()
        {
            try
            {
                List<SafetyInspection.Models.jobcat> jobcatLst;
                // Both branches clear the list first, so an empty or failed fetch leaves no
                // categories to choose from.
                if (_Variables.JobStat == "online")
                {
                    CategoryList.Clear();
                    jobcatLst = await TryToGetCategories();
                    if (jobcatLst == null || jobcatLst.Any() == false)
                    {
                        return;
                    }
                }
                else
                {
                    CategoryList.Clear();
                    // Offline, the job's local categories are used, ordered by t.
                    jobcatLst = await App.Database.QueryJobCatTable("SELECT mj, c, n, r, j, jc, m, i, t FROM jobcat WHERE mj = ? ORDER BY t", new object[] { _Variables.CurrentJobId.ToString() });
                    if (jobcatLst == null || jobcatLst.Any() == false)
                    {
                        return;
                    }
                }

                DropDownListItem d = new DropDownListItem();

                //Now populate the menu so its easier for the user to pick a new category
                foreach (SafetyInspection.Models.jobcat cat in jobcatLst)
                {
                    d = new DropDownListItem();
                    d.Value = cat.c.ToString();
                    d.Text = cat.n;
                    CategoryList.Add(d);
                }

                // Preselects the photo's category. The result is null when the photo's c matches
                // no entry.
                SelectedCategory = CategoryList.FirstOrDefault(x => x.Value == PassedSelectedItem.c);
            }
            catch
            {

            }
        }

        /// <summary>  
        /// loads the list of all sub categories in the database for online and offline
        /// depending on connection availability.
        /// </summary>
        private async Task LoadSubCategories(string catId)
        {
            try
            {
                List<subCatDisplay> subCatDisplayLst;
                // The SubCategories rows and the dropdown are both cleared here, so a failed fetch
                // leaves both empty.
                if (_Variables.JobStat == "online")
                {
                    SubCategories.Clear();
                    SubCategoryList.Clear();
                    // Online, all subcategories of the category come from the service. Offline,
                    // the job's rows are joined to subcat for the name and ordered by t, then ii.
                    subCatDisplayLst = await _Service.GetSubCategoriesAsync(catId);
                    if (subCatDisplayLst == null || subCatDisplayLst.Any() == false)
                    {
                        return;
                    }
                }
                else
                {
                    SubCategories.Clear();
                    SubCategoryList.Clear();
                    subCatDisplayLst = await App.Database.QueryJobSubCatDisplayTable("SELECT jobsubcat.mj, jobsubcat.s, jobsubcat.c, subcat.n, jobsubcat.i, jobsubcat.pi, jobsubcat.yb, jobsubcat.nb, jobsubcat.p, jobsubcat.f, jobsubcat.op, jobsubcat.of, jobsubcat.m, jobsubcat.t, jobsubcat.u, jobsubcat.jc, jobsubcat.ic, jobsubcat.iv, jobsubcat.ip, jobsubcat.scl, jobsubcat.udfOne, jobsubcat.udfTwo, jobsubcat.ii, jobsubcat.im FROM jobsubcat LEFT OUTER JOIN subcat ON jobsubcat.s = subcat.s WHERE jobsubcat.mj = ? and jobsubcat.c = ? ORDER BY jobsubcat.t, jobsubcat.ii", new object[] { _Variables.CurrentJobId.ToString(), catId });
                    if (subCatDisplayLst == null || subCatDisplayLst.Any() == false)
                    {
                        return;
                    }
                }

                DropDownListItem d = new DropDownListItem();

                foreach (subCatDisplay subCat in subCatDisplayLst)
                {
                    d = new DropDownListItem();
                    // Each entry's key is s~ii. Instance "0" shows the plain name, and other
                    // instances show "New Instance (n)" with the name as description text. For
                    // example, s "12" with ii "2" gives "12~2", labelled New Instance (2).
                    d.Value = subCat.s + "~" + subCat.ii;
                    if (subCat.ii == "0")
                    {
                        d.Text = subCat.n;
                        d.DescriptionText = "";
                    }
                    else
                    {
                        d.Text = "New Instance (" + subCat.ii + ")";
                        d.DescriptionText = subCat.n;
                    }
                    SubCategoryList.Add(d);
                }

                // After the first load, preselecting the photo's entry triggers the
                // SelectedSubCategory branch of OnPropertyChanged, which loads that row.
                SelectedSubCategory = SubCategoryList.FirstOrDefault(x => x.Value == (PassedSelectedItem.s + "~" + PassedSelectedItem.ii));
            }
            catch
            {

            }
        }

        /// <summary>  
        /// loads the main comments and subcontractor data for the category passed
        /// </summary>
        private async Task LoadCategory(string catId)
        {
            // Only the online branch loads category comments, so offline CatComments keeps its
            // current value. If several categories match, the last one wins.
            if (_Variables.JobStat == "online")
            {
                List<SafetyInspection.Models.jobcat> jobcatLst = await TryToGetCategories();
                if (jobcatLst == null || jobcatLst.Any() == false)
                {
                    return;
                }

                foreach (SafetyInspection.Models.jobcat cat in jobcatLst)
                {
                    if (catId == cat.c.ToString())
                    {
                        CatComments = cat.m;
                    }
                }
            }
        }

        /// <summary>  
        /// loads the main data for the selected subcategory
        /// </summary>
        private async Task LoadSubCategory(string catId, string subCatId)
        {
            // The value must contain "~", because it is split before the try block; "12~0" gives
            // subcategory "12" and instance "0".
            string itemInstance = "0";
            string[] b = subCatId.Split('~');
            subCatId = b[0];
            itemInstance = b[1];
            try
            {
                // Cleared before fetching, so a failed or empty fetch leaves no rows to save.
                SubCategories.Clear();

                List<subCatDisplay> subCatDisplayLst;
                if (_Variables.JobStat == "online")
                {
                    subCatDisplayLst = await _Service.GetSubCategoriesAsync(catId);
                    if (subCatDisplayLst == null || subCatDisplayLst.Any() == false)
                    {
                        return;
                    }
                }
                else
                {
                    subCatDisplayLst = await App.Database.QueryJobSubCatDisplayTable("SELECT jobsubcat.mj, jobsubcat.s, jobsubcat.c, subcat.n, jobsubcat.i, jobsubcat.pi, jobsubcat.yb, jobsubcat.nb, jobsubcat.p, jobsubcat.f, jobsubcat.op, jobsubcat.of, jobsubcat.m, jobsubcat.t, jobsubcat.u, jobsubcat.jc, jobsubcat.ic, jobsubcat.iv, jobsubcat.ip, jobsubcat.scl, jobsubcat.udfOne, jobsubcat.udfTwo, jobsubcat.ii, jobsubcat.im FROM jobsubcat LEFT OUTER JOIN subcat ON jobsubcat.s = subcat.s WHERE jobsubcat.mj = ? and jobsubcat.c = ? ORDER BY jobsubcat.t, jobsubcat.ii", new object[] { _Variables.CurrentJobId.ToString(), catId });
                    if (subCatDisplayLst == null || subCatDisplayLst.Any() == false)
                    {
                        return;
                    }
                }

                foreach (subCatDisplay sc in subCatDisplayLst)
                {
                    // Only the row matching both the subcategory and the instance is kept.
                    if (sc.s == subCatId && sc.ii == itemInstance)
                    {
                        sc.j = _Variables.CurrentJobId;
                        // jc takes jcid when jcid is non-empty.
                        if (sc.jcid != "")
                        {
                            sc.jc = sc.jcid;
                        }
                        // pi keeps the answer as loaded. UpdateSubCat compares it with the current
                        // buttons to detect a cleared Yes or No.
                        sc.pi = sc.i;
                        // A blank ip becomes "0", and a blank or single-space iv becomes "N",
                        // before either is used below.
                        if (sc.ip == "")
                        {
                            sc.ip = "0";
                        }
                        if (sc.iv == "" || sc.iv == " ")
                        {
                            sc.iv = "N";
                        }
                        // Instances above 0 get a "New Instance (n)" prefix on the name, with no
                        // space; for example, ii "2" on "Ladders" gives "New Instance (2)Ladders".
                        if (int.Parse(sc.ii) > 0)
                        {
                            sc.n = "New Instance (" + sc.ii + ")" + sc.n;
                        }
                        // Rows with m "0" get their buttons from i: "P" sets Yes, "F" sets No, and
                        // any other value leaves them as loaded. Other rows always start with both
                        // buttons off.
                        if (sc.m == "0")
                        {
                            if (sc.i == "P")
                            {
                                sc.yb = "on";
                                sc.nb = "off";
                            }
                            else
                            {
                                if (sc.i == "F")
                                {
                                    sc.yb = "off";
                                    sc.nb = "on";
                                }
                            }
                        }
                        else
                        {
                            sc.yb = "off";
                            sc.nb = "off";
                        }
                        // The current counts are copied into pc, fc, opc, op, ofc and of, so the
                        // count checks in UpdateInspection and UpdateSubCat start from the stored
                        // values.
                        sc.pc = sc.p;
                        sc.fc = sc.f;
                        sc.opc = sc.p;
                        sc.op = sc.p;
                        sc.ofc = sc.f;
                        sc.of = sc.f;
                        // cm takes cc when cc is non-empty.
                        if (sc.cc != "")
                        {
                            sc.cm = sc.cc;
                        }
                        SubCategories.Add(sc);

                        //Sub Contractors
                        SelectedSubContractorList = sc.scl;
                        // The row's scl becomes the selected party ids, and the party list is
                        // rebuilt in place.
                        await ShowSelectedRPs(true);

                        ImportantCb = sc.im == "1";
                        Comments = sc.ic;
                        if (sc.iv == "Y")
                        {
                            ImmediatelyCorrectedCb = true;
                        }
                        else
                        {
                            ImmediatelyCorrectedCb = false;
                        }
                        // Pickers are set by value and stay empty (null) when nothing matches.
                        SelectedSeverityRating = SeverityRatingList.FirstOrDefault(x => x.Value == sc.ip);
                        SelectedContributingFactor = ContributingFactorList.FirstOrDefault(x => x.Value == sc.udfOne);

                        // An "F" answer or an unsafe count above zero opens the negative details
                        // and parties; otherwise they close.
                        if (sc.i == "F" || int.Parse(sc.f) > 0)
                        {
                            DetailTwoIsVisible = true;
                            IsNegativeObservation = true;
                            RPsIsVisible = true;
                        }
                        else
                        {
                            DetailTwoIsVisible = false;
                            IsNegativeObservation = false;
                            RPsIsVisible = false;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Adds a "None" entry with the value "-1", then one entry per local row. It appends
        /// without clearing the list first.
        /// </summary>
        private async Task LoadSeverityRating()
        {
            List<severityRatings> Lst = await App.Database.QuerySeverityRatingsTable("SELECT i, dn, n FROM severityRatings", new object[0]);
            DropDownListItem d = new DropDownListItem();

            d = new DropDownListItem();
            d.Value = "-1";
            d.Text = "None";
            // Non-English sessions show the translated DdlItemNone instead of "None".
            if (d.Text == "None" && !_Variables.IsEnglish())
            {
                d.Text = AppResources.DdlItemNone;
            }
            this.SeverityRatingList.Add(d);

            int i = 0;
            foreach (severityRatings sr in Lst)
            {
                // The header comes from the first row's dn. Text containing "Severity Rating" uses
                // the translated DdlSeverityRatingOptional, and any other text gets the optional
                // label appended, for example "Risk Level (" + LblOptional + ")". With no rows,
                // the header stays empty.
                if (i == 0)
                {
                    SevertyRatingHeader = sr.dn.Contains("Severity Rating") ? AppResources.DdlSeverityRatingOptional : (sr.dn + " (" + AppResources.LblOptional + ")");
                }
                d = new DropDownListItem();
                d.Value = sr.i;
                d.Text = sr.n;
                this.SeverityRatingList.Add(d);
                i += 1;
            }
        }

        /// <summary>
        /// Mirrors LoadSeverityRating, except that the "None" entry has the value "". The
        /// AddInstanceCb branch and LoadSubCategory therefore match it against an empty stored
        /// value.
        /// </summary>
        private async Task LoadContributingFactors()
        {
            List<contributingFactors> Lst = await App.Database.QueryContributingFactorsTable("SELECT i, dn, n FROM contributingFactors", new object[0]);
            DropDownListItem d = new DropDownListItem();

            d = new DropDownListItem();
            d.Value = "";
            d.Text = "None";
            if (d.Text == "None" && !_Variables.IsEnglish())
            {
                d.Text = AppResources.DdlItemNone;
            }
            this.ContributingFactorList.Add(d);
            int i = 0;
            foreach (contributingFactors cf in Lst)
            {
                if (i == 0)
                {
                    // Same header rule as the severity list, keyed on the text "Contributing
                    // Factor".
                    ContributingFactorHeader = cf.dn.Contains("Contributing Factor") ? AppResources.DdlContributingFactorOptional : (cf.dn + " (" + AppResources.LblOptional + ")");
                }
                d = new DropDownListItem();
                d.Value = cf.i;
                d.Text = cf.n;
                this.ContributingFactorList.Add(d);
                i += 1;
            }
        }

        /// <summary>
        /// Rebuilds RPList from the job's parties, filtered by RPSearch and ticked from
        /// SelectedSubContractorList, after hiding the main page's navigation back button. With
        /// defaultLoad true, only the list and the count change. With false, the main stack is
        /// hidden and the picker is shown.
        /// </summary>
        private async Task ShowSelectedRPs(bool defaultLoad)
        {
            NavigationPage.SetHasBackButton(Application.Current.MainPage, false);

            RPList.Clear();
            AvailableSubContractorList = _Variables.CurrentSubContractors;
            if (AvailableSubContractorList != "")
            {
                // Pairs are split on "^" and then on "~", and empty pieces from leading or doubled
                // separators are skipped.
                string[] Lst = AvailableSubContractorList.Split('^');
                string[] SelectedLst = SelectedSubContractorList.Split(',');
                int ttl = 0;
                foreach (string itm in Lst)
                {
                    if (itm != "")
                    {
                        string[] chkPrt = itm.Split('~');
                        // Names are matched as case-insensitive substrings; for example, the
                        // search "be" keeps "7~Beta".
                        if (RPSearch == "" || (RPSearch != "" && chkPrt[1].ToLower().Contains(RPSearch.ToLower())))
                        {
                            if (SelectedSubContractorList != "")
                            {
                                bool chk = false;
                                foreach (string chkItm in SelectedLst)
                                {
                                    if (chkItm != "")
                                    {
                                        chk = false;
                                        // A party is ticked when its id equals one of the selected
                                        // ids. ttl counts only ticked parties that pass the
                                        // search. For example, "5~Alpha^7~Beta" with selection "7"
                                        // gives two rows with Beta ticked and a count of 1.
                                        if (chkPrt[0] == chkItm)
                                        {
                                            chk = true;
                                            ttl = ttl + 1;
                                            break;
                                        }
                                    }
                                }
                                RPList.Add(new CheckboxListItem() { Color = CheckboxColor.Blue, Value = chkPrt[0], Label = chkPrt[1], IsChecked = chk });
                            }
                            else
                            {
                                RPList.Add(new CheckboxListItem() { Color = CheckboxColor.Blue, Value = chkPrt[0], Label = chkPrt[1], IsChecked = false });
                            }
                        }
                    }
                }
                AddRPText = ttl.ToString() + " " + AppResources.BtnRPsSelected;
                if (defaultLoad == true)
                {
                    RPStackOneIsVisible = false;
                }
                else
                {
                    MainStackIsVisible = false;
                    RPStackOneIsVisible = true;
                    RPStackTwoIsVisible = false;
                }
            }
            else
            {
                // With no parties on the job, the whole party section is hidden.
                RPsIsVisible = false;
            }
        }

        /// <summary>
        /// Switches to the second party view and fills it with parties not yet on the job.
        /// </summary>
        private async Task AddMoreRPs()
        {
            NavigationPage.SetHasBackButton(Application.Current.MainPage, false);

            MainStackIsVisible = false;
            RPStackOneIsVisible = false;
            RPStackTwoIsVisible = true;
            await LoadNewRPs();
        }

        private async Task SearchRPs()
        {
            // Searching reopens the picker with the list filtered by RPSearch.
            await ShowSelectedRPs(false);
        }

        /// <summary>
        /// Rebuilds SelectedSubContractorList from the picker. For example, selection "3,7" with a
        /// search showing 7 unticked and 9 ticked gives "3,9" and a count of 2. Party 3 was hidden
        /// and is kept, while 7 was shown unticked and is dropped.
        /// </summary>
        private async Task AcceptRPs()
        {
            this.MainStackIsVisible = true;
            this.RPStackOneIsVisible = false;

            // Keeps selected ids not shown by the search, then adds the ticked ids in list order.
            string RPs = "";
            int ttl = 0;
            foreach (string prev in SelectedSubContractorList.Split(','))
            {
                if (prev != "" && !RPList.Any(x => x.Value == prev))
                {
                    RPs = RPs == "" ? prev : RPs + "," + prev;
                    ttl = ttl + 1;
                }
            }
            foreach (CheckboxListItem RP in RPList)
            {
                if (RP.IsChecked == true)
                {
                    if (RPs == "")
                    {
                        RPs = RP.Value;
                    }
                    else
                    {
                        // Duplicate ids are skipped, although the count still includes them.
                        if (!RPs.Split(',').Contains(RP.Value))
                        {
                            RPs = RPs + "," + RP.Value;
                        }
                    }
                    ttl = ttl + 1;
                }
            }
            AddRPText = ttl.ToString() + " " + AppResources.BtnRPsSelected;
            SelectedSubContractorList = RPs;
        }

        /// <summary>
        /// Closing the picker keeps SelectedSubContractorList, so ticks changed there are lost when
        /// ShowSelectedRPs next rebuilds the list.
        /// </summary>
        private async Task CancelRPs()
        {
            this.MainStackIsVisible = true;
            this.RPStackOneIsVisible = false;
        }

        /// <summary>
        /// Reruns the candidate query with the current AddNewRPSearch.
        /// </summary>
        private async Task SearchNewRPs()
        {
            await LoadNewRPs();
        }

        private async Task LoadNewRPs()
        {
            // The last accountSettings row's sci decides the filter. With no rows, it stays empty
            // and the include branch runs.
            List<accountSettings> acctSett = await App.Database.QueryAccountSettingsTable("SELECT * FROM accountSettings", new object[0]);
            string SubCompSearch = "";
            foreach (accountSettings ac in acctSett)
            {
                SubCompSearch = ac.sci;
            }

            // The LIKE pattern wraps the search text in %, so an empty search matches every name
            // and is capped at 50 rows, while a non-empty search is capped at 1000.
            int lmt = 1000;
            if (AddNewRPSearch == "")
            {
                lmt = 50;
            }

            AddNewRPList.Clear();
            //sci = Sub Company Include (excludes or enforces the Sub Companies listed beneath this account)
            if (SubCompSearch == "N")
            {
                // sci "N" excludes the customer's listed parties, and any other value allows only
                // the listed ones.
                string subCompStr = "SELECT i FROM responsiblePartiesCustomerExcludes WHERE c = ?";
                List<responsibleParties> respLst = await App.Database.QueryRPTable("SELECT * FROM responsibleParties WHERE n LIKE ? AND i NOT IN (" + subCompStr + ") LIMIT ?", new object[] { "%" + AddNewRPSearch + "%", _Variables.CurrentCustomerId, lmt.ToString() });

                foreach (responsibleParties rp in respLst)
                {
                    // Parties already on the job, found as "id~name" in
                    // AvailableSubContractorList, are left out, so only new parties can be ticked.
                    if (AvailableSubContractorList.IndexOf("^" + rp.i + "~" + rp.n) < 0 && AvailableSubContractorList.IndexOf(rp.i + "~" + rp.n) < 0)
                    {
                        AddNewRPList.Add(new CheckboxListItem() { Color = CheckboxColor.Blue, Value = rp.i, Label = rp.n, IsChecked = false });
                    }
                }
            }
            else
            {
                string subCompStr = "SELECT i FROM responsiblePartiesCustomerIncludes WHERE c = ?";
                List<responsibleParties> respLst = await App.Database.QueryRPTable("SELECT * FROM responsibleParties WHERE n LIKE ? AND i IN (" + subCompStr + ") LIMIT ?", new object[] { "%" + AddNewRPSearch + "%", _Variables.CurrentCustomerId, lmt.ToString() });

                foreach (responsibleParties rp in respLst)
                {
                    if (AvailableSubContractorList.IndexOf("^" + rp.i + "~" + rp.n) < 0 && AvailableSubContractorList.IndexOf(rp.i + "~" + rp.n) < 0)
                    {
                        AddNewRPList.Add(new CheckboxListItem() { Color = CheckboxColor.Blue, Value = rp.i, Label = rp.n, IsChecked = false });
                    }
                }
            }
        }

        private async Task AddNewRPs()
        {
            string subContrs = "";
            string subContrIds = "";

            // Every party on the job is kept, ticked or not, and the newly ticked ones are
            // appended. The saved job list is therefore rebuilt as "id~name^id~name" and the
            // server list as comma-separated ids.
            foreach (CheckboxListItem RP in AvailableSubContractorList.Split('^').Where(x => x != "").Select(x => x.Split('~')).Select(x => new CheckboxListItem() { Value = x[0], Label = x[1] }))
            {
                if (subContrs == "")
                {
                    subContrs = RP.Value + "~" + RP.Label;
                }
                else
                {
                    subContrs = subContrs + "^" + RP.Value + "~" + RP.Label;
                }
                if (subContrIds == "")
                {
                    subContrIds = RP.Value;
                }
                else
                {
                    subContrIds = subContrIds + "," + RP.Value;
                }
            }

            // The ticked candidates are then appended in list order, and unticked ones are
            // dropped.
            foreach (CheckboxListItem RP in this.AddNewRPList)
            {
                if (RP.IsChecked == true)
                {
                    if (subContrs == "")
                    {
                        subContrs = RP.Value + "~" + RP.Label;
                    }
                    else
                    {
                        subContrs = subContrs + "^" + RP.Value + "~" + RP.Label;
                    }
                    if (subContrIds == "")
                    {
                        subContrIds = RP.Value;
                    }
                    else
                    {
                        subContrIds = subContrIds + "," + RP.Value;
                    }
                }
            }

            // Online, the ids go to the server, and the in-memory list is replaced afterwards even
            // if the post reported a failure. Offline, the pairs are saved on the job row.
            if (_Variables.JobStat == "online")
            {
                await TryToUpdateRespParty(subContrIds);
                _Variables.CurrentSubContractors = subContrs;
            }
            else
            {
                ArrayList queries = new ArrayList();
                queries.Add("UPDATE jobs SET scl = '" + EscapeSql(subContrs) + "' WHERE j = " + _Variables.CurrentJobId);
                if (queries.Count > 0)
                {
                    await App.Database.ExecuteTrans(queries);
                    queries = new ArrayList();
                }
                _Variables.CurrentSubContractors = subContrs;
            }

            // Reopens the picker. The new parties show unticked because SelectedSubContractorList
            // is unchanged.
            await ShowSelectedRPs(false);
        }

        /// <summary>
        /// Posts the ids as a form and does not read the reply. Since PostAsync does not throw on
        /// an error status, only exceptions reach the alert.
        /// </summary>
        private async Task TryToUpdateRespParty(string sclIds)
        {
            try
            {
                Dictionary<string, string> PostData = new Dictionary<string, string>()
                {
                    {"uuid", _Variables.UUID},
                    {"userid", _Variables.Userid},
                    {"jobid", _Variables.CurrentJobId.ToString()},
                    {"rpList", sclIds},
                };

                using (var httpClient = new HttpClient())
                {
                    await httpClient.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/updaterespparty", new FormUrlEncodedContent(PostData));
                }
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.UpdateRespPartyProblemMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Posts the description for the photo record. As with the other posts, the reply is
        /// ignored, and only exceptions show the alert.
        /// </summary>
        private async Task TryToUpdatePicture()
        {
            try
            {
                Dictionary<string, string> PostData = new Dictionary<string, string>()
                {
                    {"userid", _Variables.Userid},
                    {"uuid", _Variables.UUID},
                    {"picRecId", PassedSelectedItem.jobRecId},
                    {"desc", PhotoDesc}
                };

                using (var httpClient = new HttpClient())
                {
                    await httpClient.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/updatePicture", new FormUrlEncodedContent(PostData));
                }
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.PhotoUpdatePictureErrorMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Asks the server to add an instance for SelectedSubCatId, sending catid "0". The reply
        /// loses line breaks, double quotes and "/g", so a quoted 4 followed by a line break
        /// becomes 4. Failures show an alert and return null, which UpdatePhoto checks.
        /// </summary>
        private async Task<string> TryToCreateSubCatInstance()
        {
            try
            {
                Dictionary<string, string> PostData = new Dictionary<string, string>()
                {
               { "userid", _Variables.Userid },
               { "jobid", _Variables.CurrentJobId.ToString() },
               { "catid", "0" },
               { "subcatid", SelectedSubCatId }
                };

                string rtn = null;
                using (var httpClient = new HttpClient())
                {
                    var rsp = await httpClient.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/createsubcatinstance", new FormUrlEncodedContent(PostData));
                    rtn = await _Service.GetJsonString(rsp);
                    rtn = rtn.Replace("\r\n", "").Replace("\"", "");
                    rtn = rtn.Replace("/g", "");
                }
                return rtn;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.PhotoSubCatInstanceErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }

        /// <summary>
        /// Downloads PassedSelectedItem.file through the service. A failure shows an alert and
        /// returns null, so no image is shown.
        /// </summary>
        private async Task<byte[]> TryToGetByteArrayAsync()
        {
            try
            {
                return await _Service.GetByteArrayAsync(PassedSelectedItem.file);
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.ByteArrayErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }

        /// <summary>
        /// A failure shows an alert and returns null, which LoadCategories and LoadCategory treat
        /// like an empty list.
        /// </summary>
        private async Task<List<SafetyInspection.Models.jobcat>> TryToGetCategories()
        {
            try
            {
                return await _Service.GetCategoriesAsync();
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.CategoriesErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }

        /// <summary>
        /// Sends the list as JSON in the form field obj and reads the reply as a list of jobobs. A
        /// failure shows an alert and returns null, which stops UpdateObservation.
        /// </summary>
        private async Task<List<jobobs>> TryToUpdateObs(ObservableCollection<jobobs> Observations)
        {
            try
            {
                Dictionary<string, string> PostData = new Dictionary<string, string>()
                {
                    {"userid", _Variables.Userid},
                    {"jobid", _Variables.CurrentJobId},
                    {"uuid", _Variables.UUID},
                    {"obj", JsonConvert.SerializeObject(Observations)}
                };
                var response = await _Service.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/updateobs", new FormUrlEncodedContent(PostData));
                return JsonConvert.DeserializeObject<List<jobobs>>(await _Service.GetJsonString(response));
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.PhotoUpdateObsErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }

        /// <summary>
        /// Uploads the current bytes with the job, subcategory, photo record, description and
        /// instance. A failure shows an alert and returns "", which UpdatePhotoFile treats as a
        /// reply with no message.
        /// </summary>
        private async Task<string> TryToUpdatePhoto()
        {
            try
            {
                return await _Service.UpdatePhotoAsync(_Variables.CurrentJobId, SelectedSubCatId, PassedSelectedItem.jobRecId, PhotoDesc, CurrentImage, ItemInstance);
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.PhotoUpdatePhotoErrorMsg, AppResources.BtnOkay);
                return "";
            }
        }

        /// <summary>
        /// Links the picture record to SelectedSubCatId and ItemInstance, and does not read the
        /// reply.
        /// </summary>
        private async Task TryToUpdatePictureSubCatIdv()
        {
            try
            {
                Dictionary<string, string> PostData = new Dictionary<string, string>()
                {
                    { "userid", _Variables.Userid },
                    { "uuid", _Variables.UUID },
                    { "picRecId", PassedSelectedItem.jobRecId },
                    { "subcatid", SelectedSubCatId },
                    { "itemInstance", ItemInstance }
                };

                await _Service.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/updatePictureSubCatIDV2", new FormUrlEncodedContent(PostData));
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.PictureSubCatIdvErrorMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// Sends every loaded row as JSON along with the category, CatComments, job type and
        /// account id. It reads SelectedCategory.Value, so without a chosen category it ends in the
        /// error alert.
        /// </summary>
        private async Task TryToUpdateSubCatJobType()
        {
            try
            {
                Dictionary<string, string> PostData = new Dictionary<string, string>()
                {
                    {"userid", _Variables.Userid},
                    {"jobid", _Variables.CurrentJobId},
                    {"catid", SelectedCategory.Value},
                    {"jsonObj", JsonConvert.SerializeObject(SubCategories)},
                    {"comments", CatComments},
                    {"uuid", _Variables.UUID},
                    {"jobType", _Variables.CurrentJobType.ToString()},
                    {"accountID", _Variables.AccountID.ToString()}
                };

                await _Service.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/updatesubcatsJobType", new FormUrlEncodedContent(PostData));
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.SubCatJobTypeErrorMsg, AppResources.BtnOkay);
            }
        }

        /// <summary>
        /// The reply is cleaned the same way as in TryToCreateSubCatInstance. A failure shows an
        /// alert and returns "", which DeleteInspectionPhoto treats as not deleted.
        /// </summary>
        private async Task<string> TryToDeletePicture()
        {
            try
            {
                Dictionary<string, string> PostData = new Dictionary<string, string>()
                {
                { "userid", _Variables.Userid },
                { "uuid", _Variables.UUID },
                { "picRecId", PassedSelectedItem.jobRecId }
                };

                var response = await _Service.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/deletePicture", new FormUrlEncodedContent(PostData));
                string rtnVal = await _Service.GetJsonString(response);
                rtnVal = rtnVal.Replace("\r\n", "").Replace("\"", "").Replace("/g", "");

                return rtnVal;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.PhotoDeletePictureErrorMsg, AppResources.BtnOkay);
                return "";
            }
        }

        /// <summary>
        /// A failure shows an alert and returns null. LoadObservation treats null as no
        /// observations and returns.
        /// </summary>
        private async Task<List<jobobs>> TryToGetObservations()
        {
            try
            {
                return await _Service.GetObservationsAsync();
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.ObservationsErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }
        #endregion
    }
}
