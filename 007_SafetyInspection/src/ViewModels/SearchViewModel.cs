/*
 * Drives a category search page. A search command, gated on network availability and a non-empty
 * query, asks the REST service for matching subcategories. The results are folded into one display
 * row per category. Picking a row navigates to a subcategory inspection route whose query string
 * carries that row's fields and the current search text. Searching only runs while the job status
 * is online.
 */
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using SafetyReports.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyInspection.ViewModels
{
    public class SearchViewModel : BaseViewModel
    {
        private readonly IRestService _Service;
        private readonly IRoutingService _Routing;
        private readonly IVariables _Variables;
        private readonly IDialogService _DialogService;
        private string _HeaderImg;
        private string _SearchText;
        /// <summary>
        /// Setting this to a non-null value triggers navigation from OnPropertyChanged.
        /// </summary>
        private subCatSearchDisplay _SelectedCategory;

        public Command CancelInspectionCommand { get; }
        public string HeaderImg
        {
            get { return _HeaderImg; }
            set { SetProperty(ref _HeaderImg, value); }
        }

        public string SearchText
        {
            get { return _SearchText; }
            set { SetProperty(ref _SearchText, value); }
        }
        public Command SearchCommand { get; }
        public ObservableCollection<subCatSearchDisplay> Categories { get; }
        public subCatSearchDisplay SelectedCategory
        {
            get => _SelectedCategory;
            set => SetProperty(ref _SelectedCategory, value);
        }

        public SearchViewModel(IRestService service, IRoutingService routing) : base(routing)
        {
            _Service = service ?? Splat.Locator.Current.GetService<IRestService>();
            _Routing = routing ?? Splat.Locator.Current.GetService<IRoutingService>();
            _Variables = Splat.Locator.Current.GetService<IVariables>();
            _DialogService = Splat.Locator.Current.GetService<IDialogService>();

            Categories = new ObservableCollection<subCatSearchDisplay>();

            CancelInspectionCommand = new Command(async () => await CancelInspection());
            SearchCommand = new Command(async () => await SearchInspection());
        }

        public SearchViewModel() : this(null, null)
        {
        }

        /// <summary>
        /// Sets the header logo only when the selected app is not 1, using the red variant when the
        /// job is not online. A non-empty search text re-runs the search, so results are rebuilt
        /// whenever the page reappears with a query.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            if (_Variables.SelectedApp != 1)
            {
                if (_Variables.JobStat == "online")
                {
                    HeaderImg = "safety_reports_logo.png";
                }
                else
                {
                    HeaderImg = "safety_reports_logo_red.png";
                }

            }
                        
            if (SearchText != null && SearchText != "")
            {
                await LoadSubCategoriesSearch();
            }
        }

        /// <summary>
        /// Runs on every property change, but only a non-null SelectedCategory acts. The route it
        /// builds has the form
        /// InspectSubCat?catId=5&amp;jobCatId=2&amp;name=...&amp;comment=...&amp;searchText=pipe,
        /// filled from the row's c, jc, cn and m fields. Because the method is async void, the code
        /// that set the property does not wait for the navigation.
        /// </summary>
        protected override async void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "SelectedCategory" && SelectedCategory != null)
            {
                await _Routing.NavigateTo("InspectSubCat?catId=" + SelectedCategory.c
                        + "&jobCatId=" + SelectedCategory.jc
                        + "&name=" + SelectedCategory.cn
                        + "&comment=" + SelectedCategory.m
                        + "&searchText=" + SearchText);
            }
        }

        private async Task CancelInspection()
        {
            await _Routing.GoBack();

        }

        /// <summary>
        /// Does nothing when the network check fails; an empty query gets a validation alert
        /// instead of a search.
        /// </summary>
        private async Task SearchInspection()
        {
            if (await _Variables.HasNetwork(true))
            {
                if (SearchText != "")
                {
                    await LoadSubCategoriesSearch();
                }
                else
                {
                    await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.SearchTextValidateMsg, AppResources.BtnOkay);
                }
            }             
        }


        /// <summary>
        /// Acts only when the job is online; offline, the existing list is left unchanged. Any
        /// exception is swallowed, which can leave the list partly filled.
        /// </summary>
        private async Task LoadSubCategoriesSearch()
        {
            try
            {
                if (_Variables.JobStat == "online")
                {
                    // Cleared before the request, so an empty or null reply leaves the page with
                    // no rows.
                    Categories.Clear();

                    List<subCatSearchDisplay> subCatSearchDisplayList = await _Service.GetSubCategoriesSearchAsync(SearchText);

                    if (subCatSearchDisplayList == null || !subCatSearchDisplayList.Any())
                    {
                        return;
                    }

                    // Consecutive rows with the same c are merged into one row whose n joins their
                    // names with newlines. For example, rows (5,A), (5,B), (9,C) give row 5 with A
                    // and B on two lines when c changes at C, and then row 9 with C after the last
                    // item. Rows of one category that are not adjacent end up as separate display
                    // rows.
                    int subCatCount = 0;
                    string catId = "";
                    string jobCatId = "";
                    string catId_cmp = "0";
                    string catName = "";
                    string subCatName = "";
                    string catCatComment = "";
                    foreach (subCatSearchDisplay o in subCatSearchDisplayList)
                    {
                        if (subCatCount > 0)
                        {
                            // A change of category flushes the group gathered so far; the fields
                            // still hold that group's values because they are reassigned only
                            // below.
                            if (catId_cmp != o.c && catName != "" && subCatName != "")
                            {
                                subCatSearchDisplay item = new subCatSearchDisplay();

                                item.c = catId;
                                item.jc = jobCatId;
                                item.cn = catName;
                                item.n = subCatName;
                                item.m = catCatComment;

                                Categories.Add(item);

                                catName = "";
                                subCatName = "";
                            }
                        }

                        catId = o.c;
                        // The display row's jc is filled from the source row's jcid and its
                        // comment from cc, so the last row of a group supplies that group's
                        // comment.
                        jobCatId = o.jcid;

                        catCatComment = o.cc;
                        // The category name comes from the first row of each group, since it is
                        // reset to empty only after a flush.
                        if (catName == "" )
                        {
                            catName += o.cn;
                        }
                        if (subCatName == "")
                        {
                            subCatName += o.n;
                        }                        
                        else
                        {
                            subCatName += "\n";
                            subCatName += o.n;
                        }

                        catId_cmp = o.c;

                        subCatCount++;
                        // The final group has no following row to trigger a flush, so it is
                        // emitted after the last element.
                        if (subCatCount >= subCatSearchDisplayList.Count)
                        {
                            subCatSearchDisplay item = new subCatSearchDisplay();

                            item.c = catId;
                            item.jc = jobCatId;
                            item.cn = catName;
                            item.n = subCatName;
                            item.m = catCatComment;

                            Categories.Add(item);
                        }

                    }
                }

            }
            catch
            {
            }
        }
    }
}
