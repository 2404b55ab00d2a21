/*
 * Runs one category's checklist for the current job; its ids and display texts arrive as Shell
 * query attributes. On the first appearance, or after the detail page set addedNewInstance,
 * OnPageAppearing loads every row. Later appearances only swap in the single item the detail page
 * left in UpdatedItemFromSubCatDetailPage. Each item is wrapped in a SubCategoryItemViewModel with
 * this view model as parent, and the page-level row commands forward to that row's own commands.
 * Update sends all items and the comment to the server, or writes them to the local tables, then
 * goes back. The two static fields are shared by every instance and carry state to and from the
 * detail page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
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
    /// The checklist of one category (route InspectSubCat?catId&amp;jobCatId&amp;name&amp;comment): loads
    /// the items (server when online, local jobsubcat rows offline), answers them, and saves them
    /// with the category comment (updatesubcatsJobType online; the local rows, flagged u = 'Y' on the
    /// job, offline).
    /// </summary>
    public class InspectSubCatViewModel : BaseViewModel, IQueryAttributable
    {
        /// <summary>
        /// Set by the item detail page when it added an instance, so the list is loaded again.
        /// </summary>
        public static bool addedNewInstance = false;

        /// <summary>
        /// The item the detail page changed, so the list can show its new state.
        /// </summary>
        public static subCatDisplay UpdatedItemFromSubCatDetailPage;

        private readonly IVariables _Variables;
        private readonly IRestService _Service;
        private readonly IDialogService _DialogService;

        /// <summary>
        /// _CatId stays "0" until the route supplies catId. It selects the rows both online and
        /// offline and is sent back when saving.
        /// </summary>
        private string _CatId = "0";
        private string _JobCatId = "0";
        private string _Name;
        private string _Comment;
        /// <summary>
        /// Separates the first appearance, which loads, from a return from the detail page, which
        /// patches a single row.
        /// </summary>
        private bool _Loaded;

        public InspectSubCatViewModel() : base(null)
        {
            _Variables = Locator.Current.GetService<IVariables>();
            _Service = Locator.Current.GetService<IRestService>();
            _DialogService = Locator.Current.GetService<IDialogService>();
            // "P" and "F" are the answer codes written into each row's Item.i for yes and no.
            YesAllCommand = new Command(() => AnswerAll("P"));
            NoAllCommand = new Command(() => AnswerAll("F"));
            UpdatCommand = new Command(async () => await Update());
            // Going back here saves nothing; edits held in the rows are discarded with the page.
            CancelInspectionCommand = new Command(async () => await Routing.GoBack());
        }

        public ObservableCollection<SubCategoryItemViewModel> SubCategories { get; } = new ObservableCollection<SubCategoryItemViewModel>();
        public Command YesAllCommand { get; }
        public Command NoAllCommand { get; }
        public Command UpdatCommand { get; }
        public Command CancelInspectionCommand { get; }

        // The page's row views bind these on the page's context and pass their row.
        public Command<SubCategoryItemViewModel> YesCommand { get; } = new Command<SubCategoryItemViewModel>(row => row.YesCommand.Execute(null));
        public Command<SubCategoryItemViewModel> NoCommand { get; } = new Command<SubCategoryItemViewModel>(row => row.NoCommand.Execute(null));
        public Command<SubCategoryItemViewModel> SafePlusCommand { get; } = new Command<SubCategoryItemViewModel>(row => row.SafePlusCommand.Execute(null));
        public Command<SubCategoryItemViewModel> SafeMinusCommand { get; } = new Command<SubCategoryItemViewModel>(row => row.SafeMinusCommand.Execute(null));
        public Command<SubCategoryItemViewModel> UnSafePlusCommand { get; } = new Command<SubCategoryItemViewModel>(row => row.UnSafePlusCommand.Execute(null));
        public Command<SubCategoryItemViewModel> UnSafeMinusCommand { get; } = new Command<SubCategoryItemViewModel>(row => row.UnSafeMinusCommand.Execute(null));
        public Command<SubCategoryItemViewModel> DetailsCommand { get; } = new Command<SubCategoryItemViewModel>(row => row.DetailsCommand.Execute(null));
        /// <summary>
        /// Set when Comment changes, and cleared after every load and after a successful save.
        /// </summary>
        public bool IsChanged { get; set; }

        public string Name { get => _Name; set => SetProperty(ref _Name, value); }
        /// <summary>
        /// Only a real change sets IsChanged. ApplyQueryAttributes writes _Comment directly, so the
        /// comment that arrives with the route does not count as an edit.
        /// </summary>
        public string Comment { get => _Comment; set { if (SetProperty(ref _Comment, value)) IsChanged = true; } }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            if (query.TryGetValue("catId", out var catId)) _CatId = catId;
            if (query.TryGetValue("jobCatId", out var jobCatId)) _JobCatId = jobCatId;
            // name and comment arrive URL-encoded and are decoded here, so "Fire%20Exits" or
            // "Fire+Exits" becomes "Fire Exits". A missing key leaves the earlier value.
            if (query.TryGetValue("name", out var name)) _Name = HttpUtility.UrlDecode(name);
            if (query.TryGetValue("comment", out var comment)) _Comment = HttpUtility.UrlDecode(comment);
            // Raised by hand because the backing fields above were set without SetProperty.
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(Comment));
        }

        protected override async Task OnPageAppearing()
        {
            // A full reload clears both hand-off fields first, since the fresh rows already
            // include whatever the detail page changed.
            if (!_Loaded || addedNewInstance)
            {
                addedNewInstance = false;
                UpdatedItemFromSubCatDetailPage = null;
                await LoadSubCategories();
                return;
            }
            if (UpdatedItemFromSubCatDetailPage != null)
            {
                var updated = UpdatedItemFromSubCatDetailPage;
                UpdatedItemFromSubCatDetailPage = null;
                // A row is matched on s and ii together, the same pair that keys the local UPDATE
                // in Update. If no row matches, the update is dropped.
                SubCategories.FirstOrDefault(x => x.Item.s == updated.s && x.Item.ii == updated.ii)?.Replace(updated);
            }
        }

        private async Task LoadSubCategories()
        {
            IsBusy = true;
            // items stays null if the load throws. The list is then emptied and _Loaded is still
            // set, so later appearances do not retry unless addedNewInstance is set.
            List<subCatDisplay> items = null;
            try
            {
                if (_Variables.JobStat == "online")
                {
                    items = await _Service.GetSubCategoriesAsync(_CatId);
                }
                else
                {
                    // The LEFT OUTER JOIN brings in the item name n from subcat and keeps job rows
                    // that have no subcat match. p and f are read a second time as pc and fc. Rows
                    // are limited to the current job and category and ordered by t, then ii.
                    items = await App.Database.QueryJobSubCatDisplayTable("SELECT jobsubcat.mj, jobsubcat.s, jobsubcat.c, subcat.n, jobsubcat.i, jobsubcat.pi, jobsubcat.yb, jobsubcat.nb, jobsubcat.p, jobsubcat.f, jobsubcat.p AS pc, jobsubcat.f AS fc, jobsubcat.op, jobsubcat.of, jobsubcat.m, jobsubcat.t, jobsubcat.u, jobsubcat.jc, jobsubcat.ic, jobsubcat.iv, jobsubcat.ip, jobsubcat.scl, jobsubcat.udfOne, jobsubcat.udfTwo, jobsubcat.ii, jobsubcat.im FROM jobsubcat LEFT OUTER JOIN subcat ON jobsubcat.s = subcat.s WHERE jobsubcat.mj = ? and jobsubcat.c = ? ORDER BY jobsubcat.t, jobsubcat.ii",
                        _Variables.CurrentJobId, _CatId);
                }
            }
            catch (Exception)
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.CategoriesErrorMsg, AppResources.BtnOkay);
            }

            SubCategories.Clear();
            foreach (var item in items ?? new List<subCatDisplay>())
            {
                SubCategories.Add(new SubCategoryItemViewModel(item, this));
            }
            _Loaded = true;
            IsChanged = false;
            IsBusy = false;
        }

        private void AnswerAll(string answer)
        {
            // Only checkmark rows whose answer differs are changed. For example, Yes-all over
            // three checkmark rows holding "P", "F" and "" changes two of them.
            foreach (var row in SubCategories.Where(x => x.IsCheckMark && x.Item.i != answer))
            {
                row.SetAnswer(answer);
            }
        }

        internal async Task OpenDetails(SubCategoryItemViewModel row)
        {
            // The selected item goes through a static field that the detail view model reads after
            // navigation, so it must be set before NavigateTo.
            InspectSubCatDetailViewModel.PassedSelectedItem = row.Item;
            await Routing.NavigateTo("InspectSubCatDetail");
        }

        private async Task Update()
        {
            IsBusy = true;
            try
            {
                // Takes the Item objects the rows hold now, so answers set through the row
                // commands are included.
                var items = SubCategories.Select(x => x.Item).ToList();
                if (_Variables.JobStat == "online")
                {
                    // The whole item list goes as one JSON string in jsonObj, alongside the ids
                    // and the comment, in a form-url-encoded body.
                    var postData = new Dictionary<string, string>
                    {
                        { "userid", _Variables.Userid },
                        { "jobid", _Variables.CurrentJobId },
                        { "catid", _CatId },
                        { "jsonObj", JsonConvert.SerializeObject(items) },
                        { "comments", Comment ?? "" },
                        { "uuid", _Variables.UUID },
                        { "jobType", _Variables.CurrentJobType.ToString() },
                        { "accountID", _Variables.AccountID.ToString() }
                    };
                    // The reply is not read; only an exception counts as a failure.
                    await _Service.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/updatesubcatsJobType", new FormUrlEncodedContent(postData));
                }
                else
                {
                    foreach (var item in items)
                    {
                        // Null fields get defaults: "" for text, "off" for yb and nb, "0" for
                        // counts. Each row is keyed by job, s and ii, with a null ii written as
                        // "0".
                        await App.Database.Execute("UPDATE jobsubcat SET i = ?, yb = ?, nb = ?, p = ?, f = ?, scl = ?, ic = ?, iv = ?, ip = ?, udfOne = ?, im = ? WHERE mj = ? and s = ? and ii = ?",
                            item.i ?? "", item.yb ?? "off", item.nb ?? "off", item.p ?? "0", item.f ?? "0", item.scl ?? "", item.ic ?? "", item.iv ?? "", item.ip ?? "0", item.udfOne ?? "",
                            item.im ?? "0", _Variables.CurrentJobId, item.s, item.ii ?? "0");
                    }
                    await App.Database.Execute("UPDATE jobcat SET m = ? WHERE mj = ? and c = ?", Comment ?? "", _Variables.CurrentJobId, _CatId);
                    // Written after every row and the comment. An exception partway through leaves
                    // the earlier rows written but this flag unset.
                    await App.Database.Execute("UPDATE jobs SET u = 'Y' WHERE j = ?", _Variables.CurrentJobId);
                }
                // The page goes back only on success. On failure it stays with the edits, and
                // IsBusy is reset before the alert.
                IsChanged = false;
                IsBusy = false;
                await Routing.GoBack();
            }
            catch (Exception)
            {
                IsBusy = false;
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.SubCatJobTypeErrorMsg, AppResources.BtnOkay);
            }
        }
    }
}
