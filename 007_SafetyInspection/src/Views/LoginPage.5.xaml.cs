using Sri.Xamarin.Extensions;
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyReports.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Effects;

namespace SafetyInspection.Views
{
    public partial class LoginPage: ContentPage
    {

        /// <summary>
        /// This downloads severity ratings and then chains into the remaining reference-data steps.
        /// Each step awaits the next at its end, so this call completes only when the whole chain
        /// has.
        /// </summary>
        private async Task LoadSeverityRatings()
        {
            string severityRatingsWebService;
            Dictionary<string, string> jObj = new Dictionary<string, string>();

            // Overall progress runs through fixed bands: step 6 covers 50–60%, step 7 60–70%, step
            // 8 70–80% and step 9 80–100%, then step 10 restarts at 0%. Each step opens at the
            // previous step's closing value.
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep6StatusOne + ": 50%";
            DefaultDownloadStatusTwoLbl = AppResources.LblSeverityRatings + ": 0%";
                
            jObj["uuid"] = _Variables.UUID;
            jObj["userid"] = _Variables.Userid;

            try
            {
                severityRatingsWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/selectSeverityRatings", jObj);

                List<severityRatings> severityRatingsObj = null;
                string responseContent = FormatResponseContent(severityRatingsWebService);
                // An "Invalid UUID" answer is treated as an empty list, so the step saves nothing
                // and the chain moves on.
                if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
                {
                    severityRatingsObj = new List<severityRatings>();
                }
                else
                {
                    severityRatingsObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<severityRatings>>(severityRatingsWebService);
                }

                foreach (severityRatings sr in severityRatingsObj)
                {
                    await App.Database.SaveSeverityRatingsAsync(sr);
                }
            }
            catch (Exception e)
            {
                // The alert does not stop the chain. Progress still reads 60%, and the next step
                // runs with whatever rows were saved.
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.LoadSeverityErrorMsg, AppResources.BtnOkay);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep6StatusOne + ": 60%";
            DefaultDownloadStatusTwoLbl = AppResources.LblSeverityRatings + ": 100%";

            // This is called after the catch, so a failure here or in any later step is not
            // handled by this method's catch.
            await LoadContributingFactors();                              
        }

        private async Task LoadContributingFactors()
        {
            string contributingFactorsWebService;
            Dictionary<string, string> jObj = new Dictionary<string, string>();

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep7StatusOne + ": 60%";
            DefaultDownloadStatusTwoLbl = AppResources.LblContributingFactors + ": 0%";

            jObj["uuid"] = _Variables.UUID;
            jObj["userid"] = _Variables.Userid;

            contributingFactorsWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/selectContributingFactors", jObj);
            contributingFactorsWebService.RemoveXmlElements();

            List<contributingFactors> contributingFactorsObj = null;
            string responseContent = FormatResponseContent(contributingFactorsWebService);
            if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
            {
                contributingFactorsObj = new List<contributingFactors>();
            }
            else
            {
                contributingFactorsObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<contributingFactors>>(contributingFactorsWebService); 
            }

            foreach (contributingFactors cf in contributingFactorsObj)
            {
                await App.Database.SaveContributingFactorsAsync(cf);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep7StatusOne + ": 70%";
            DefaultDownloadStatusTwoLbl = AppResources.LblContributingFactors + ": 100%";

            await LoadResponsibleParties();
        }

        private async Task LoadResponsibleParties()
        {
            string responsiblePartiesDataWebService;
            Dictionary<string, string> jObj = new Dictionary<string, string>();

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep8StatusOne + ": 70%";
            DefaultDownloadStatusTwoLbl = AppResources.LblResponsibleParties + ": 0%";

            jObj["uuid"] = _Variables.UUID;
            jObj["userid"] = _Variables.Userid;
            jObj["accountID"] = _Variables.AccountID.ToString();

            responsiblePartiesDataWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getrespparty", jObj);
            responsiblePartiesDataWebService.RemoveXmlElements();

            List<responsibleParties> responsiblePartiesObj = null;
            string responseContent = FormatResponseContent(responsiblePartiesDataWebService);
            if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
            {
                responsiblePartiesObj = new List<responsibleParties>();
            }
            else
            {
                responsiblePartiesObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<responsibleParties>>(responsiblePartiesDataWebService);
            }
           
            foreach (responsibleParties rp in responsiblePartiesObj)
            {
                await App.Database.SaveResponsiblePartiesAsync(rp);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep8StatusOne + ": 73%";
            DefaultDownloadStatusTwoLbl = AppResources.LblResponsibleParties + ": 100%";

            await LoadResponsiblePartiesCustomerExcludes();
        }

        //RESPONSIBLE PARTIES CUSTOMER EXCLUDES DOWNLOAD
        private async Task LoadResponsiblePartiesCustomerExcludes()
        {
            string responsiblePartiesCustomerExcludesDataWebService;
            Dictionary<string, string> jObj = new Dictionary<string, string>();

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep8StatusOne + ": 73%";
            DefaultDownloadStatusTwoLbl = AppResources.LblResponsiblePartiesExcludes + ": 0%";

            jObj["uuid"] = _Variables.UUID;
            jObj["userid"] = _Variables.Userid;
            jObj["accountID"] = _Variables.AccountID.ToString();

            responsiblePartiesCustomerExcludesDataWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getresppartycompanyexcludes", jObj);
            
            List<responsiblePartiesCustomerExcludes> responsiblePartiesCustomerExcludesObj = null;
            string responsePartyContent = FormatResponseContent(responsiblePartiesCustomerExcludesDataWebService);
            if (!string.IsNullOrWhiteSpace(responsePartyContent) && responsePartyContent.Equals("Invalid UUID"))
            {
                responsiblePartiesCustomerExcludesObj = new List<responsiblePartiesCustomerExcludes>();
            }
            else
            {
                responsiblePartiesCustomerExcludesObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<responsiblePartiesCustomerExcludes>>(responsiblePartiesCustomerExcludesDataWebService);
            }
          
            foreach (responsiblePartiesCustomerExcludes rpce in responsiblePartiesCustomerExcludesObj)
            {
                await App.Database.SaveResponsiblePartiesCustomerExcludesAsync(rpce);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep8StatusOne + ": 76%";
            DefaultDownloadStatusTwoLbl = AppResources.LblResponsiblePartiesExcludes + ": 100%";

            await LoadResponsiblePartiesCustomerIncludes();
        }

        //RESPONSIBLE PARTIES CUSTOMER INCLUDES DOWNLOAD
        private async Task LoadResponsiblePartiesCustomerIncludes()
        {
            string responsiblePartiesCustomerIncludesDataWebService;
            Dictionary<string, string> jObj = new Dictionary<string, string>();

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep8StatusOne + ": 76%";
            DefaultDownloadStatusTwoLbl = AppResources.LblResponsiblePartiesIncludes + ": 0%";

            jObj["uuid"] = _Variables.UUID;
            jObj["userid"] = _Variables.Userid;
            jObj["accountID"] = _Variables.AccountID.ToString();

            responsiblePartiesCustomerIncludesDataWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getresppartycompanyexcludes", jObj);         
            
            List<responsiblePartiesCustomerIncludes> responsiblePartiesCustomerIncludesObj = null;
            string responseContent2 = FormatResponseContent(responsiblePartiesCustomerIncludesDataWebService);
            if (!string.IsNullOrWhiteSpace(responseContent2) && responseContent2.Equals("Invalid UUID"))
            {
                responsiblePartiesCustomerIncludesObj = new List<responsiblePartiesCustomerIncludes>();
            }
            else
            {
                responsiblePartiesCustomerIncludesObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<responsiblePartiesCustomerIncludes>>(responsiblePartiesCustomerIncludesDataWebService);
            }
            
            foreach (responsiblePartiesCustomerIncludes rpci in responsiblePartiesCustomerIncludesObj)
            {
                await App.Database.SaveResponsiblePartiesCustomerIncludesAsync(rpci);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep8StatusOne + ": 80%";
            DefaultDownloadStatusTwoLbl = AppResources.LblResponsiblePartiesIncludes + ": 100%";

            // Mode "B" stops after responsible parties, so job bank data and the sync table are
            // not downloaded. The download is marked finished here instead of in LoadSyncTable.
            if (_Variables.AppMode == "B")
            {
                DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 100%";
                DefaultDownloadStatusTwoLbl = AppResources.LblDownloadComplete;
                // The date is stored as local time in MM/dd/yyyy, the same format the full
                // sync-table path writes.
                _Variables.DBDownload = DateTime.Now.ToString("MM/dd/yyyy");

                _DownloadDefaultStarted = 0;
                _Variables.Downloading = _DownloadDefaultStarted;

                this.IsBusy = false;
            }
            else
            {
                await LoadJobBankGroups();
            }
        }

        //LOAD JOB BANK GROUPS
        private async Task LoadJobBankGroups()
        {
            string jobBankGroupsWebService;
            Dictionary<string, string> jObj2 = new Dictionary<string, string>();

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 80%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobBanGroups + ": 0%";

            jObj2["uuid"] = _Variables.UUID;
            jObj2["userid"] = _Variables.Userid;
            jObj2["accountid"] = _Variables.AccountID.ToString();

            jobBankGroupsWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getjobbankgroups", jObj2);
            jobBankGroupsWebService.RemoveXmlElements();

            List<wsJobBankGroups> wsJobBankGroupsObj = null;
            string responseContent = FormatResponseContent(jobBankGroupsWebService);
            if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
            {
                wsJobBankGroupsObj = new List<wsJobBankGroups>();
            }
            else
            {
                wsJobBankGroupsObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<wsJobBankGroups>>(jobBankGroupsWebService);
            }
            
            // Field names differ between the service shape and the local table: jbg maps to g, and
            // gn maps to n.
            foreach (wsJobBankGroups ws in wsJobBankGroupsObj)
            {
                jobBankGroups jbg = new jobBankGroups();
                jbg.g = ws.jbg;
                jbg.n = ws.gn;
                await App.Database.SaveJobBankGroupsAsync(jbg);
            }
            
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 83%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobBanGroups + ": 100%";

            await LoadJobBankJobs();
        }

        //LOAD JOB BANK JOBS
        private async Task LoadJobBankJobs()
        {
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 83%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobBankJobs + ": 0%";

            Dictionary<string, string> jObj2 = new Dictionary<string, string>();

            jObj2["uuid"] = _Variables.UUID;
            jObj2["userid"] = _Variables.Userid;
            jObj2["accountid"] = _Variables.AccountID.ToString();
            jObj2["jobid"] = "0";
            jObj2["jobbankgroupid"] = "0";

            string jobBankJobsWebService;
            jobBankJobsWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getjobbankjobs", jObj2);
            jobBankJobsWebService.RemoveXmlElements();

            List<wsJobBankJobs> wsJobBankJobsObj = null;
            string responseContent = FormatResponseContent(jobBankJobsWebService);
            if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
            {
                wsJobBankJobsObj = new List<wsJobBankJobs>();
            }
            else
            {
                wsJobBankJobsObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<wsJobBankJobs>>(jobBankJobsWebService);
            }

            int counter = 0;
            foreach (wsJobBankJobs ws in wsJobBankJobsObj)
            {
                counter += 1;
                jobBankJobs jbj = new jobBankJobs();
                jbj.j = ws.j;
                jbj.n = ws.n;
                jbj.cn = ws.c;
                // cu and mj must be numeric, because int.Parse throws on empty or other text.
                // Nothing here catches that, so the remaining jobs are not saved.
                jbj.ci = int.Parse(ws.cu);
                jbj.d = ws.desc;
                jbj.dv = ws.dv;
                jbj.l = ws.l;
                jbj.t = ws.t;
                jbj.c = ws.jc;
                jbj.s = ws.s;
                jbj.p = ws.p;
                jbj.g = ws.g;
                jbj.m = int.Parse(ws.mj);
                jbj.r = ws.rt;
                jbj.i = ws.m;
                jbj.u = "N";
                // o is the 1-based position in the server's list, e.g. the third job gets 3.
                jbj.o = counter;
                jbj.pe = ws.pe;
                jbj.oj = ws.j;
                jbj.dd = ws.d;
                jbj.scl = ws.scl;
                jbj.sinp = ws.sinp;
                jbj.siURL = ws.siURL;
                jbj.sid = ws.sid;
                // DateTime.Parse uses the current culture. dueDate is normalised to yyyy-MM-dd,
                // while dd keeps the raw text.
                jbj.dueDate = DateTime.Parse(ws.d).ToString("yyyy-MM-dd");
                jbj.pgp = ws.pgp;
                
                jobBankJobsComments jbjc = new jobBankJobsComments();
                jbjc.j = ws.j;
                jbjc.cc = ws.cc;
                jbjc.dm = ws.dm;
                jbjc.pm = ws.pm;
                jbjc.cm = ws.cm;
                // An empty string leaves ne at its default. Any other value, null included, goes
                // to int.Parse.
                if (ws.ne != "")
                {
                    jbjc.ne = int.Parse(ws.ne);
                }
                if (ws.nc != "")
                {
                    jbjc.nc = int.Parse(ws.nc);
                }
                jbjc.mo = ws.m1;
                jbjc.mt = ws.m2;

                // Job and comment rows are saved one pair at a time, so a failure part-way leaves
                // the earlier pairs stored.
                await App.Database.SaveJobBankJobsAsync(jbj);
                await App.Database.SaveJobBankCommentsAsync(jbjc);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 87%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobBankJobs + ": 100%";

            await LoadJobBankGroupsXRef();
        }

        //LOAD JOB BANK JOB GROUPS XREF
        private async Task LoadJobBankGroupsXRef()
        {
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 87%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobBanJobsGroups + ": 0%";

            Dictionary<string, string> jObj2 = new Dictionary<string, string>();
            jObj2["uuid"] = _Variables.UUID;
            jObj2["userid"] = _Variables.Userid;
            jObj2["accountid"] = _Variables.AccountID.ToString();
            
            string jobBankGroupsXRefWebService;

            jobBankGroupsXRefWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getjobsjobbankgroupxref", jObj2);

            List<jobBankJobsGroupsXref> jobBankJobsGroupsXrefObj = null;
            string responseContent = FormatResponseContent(jobBankGroupsXRefWebService);
            if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
            {
                jobBankJobsGroupsXrefObj = new List<jobBankJobsGroupsXref>();
            }
            else
            {
                jobBankJobsGroupsXrefObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<jobBankJobsGroupsXref>>(jobBankGroupsXRefWebService);
            }
           
            foreach (jobBankJobsGroupsXref jbjg in jobBankJobsGroupsXrefObj)
            {
                await App.Database.SaveJobBankJobsGroupsXrefAsync(jbjg);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep9StatusOne + ": 100%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobBanJobsGroups + ": 100%";
            
            // The 100% labels above are overwritten at once, and the sync-table step starts a new
            // progress stage at 0%.
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep10StatusOne + ": 0%";
            DefaultDownloadStatusTwoLbl = AppResources.LblSyncTable + ": 0%";
            // Passing false selects the full replace path in LoadSyncTable, which ends the
            // download.
            await LoadSyncTable(false);
        }

        /// <summary>
        /// This fetches the server's sync versions. When compareLocalDb is true, it builds
        /// incrementalDBDownload from entries that are new or whose version differs from the local
        /// one, then processes them. Otherwise it replaces the local sync table and ends the
        /// download.
        /// </summary>
        private async Task LoadSyncTable(bool compareLocalDb)
        {
            Dictionary<string, string> syncTableJObj = new Dictionary<string, string>();
            syncTableJObj["uuid"] = _Variables.UUID;
            syncTableJObj["userId"] = _Variables.Userid;
            syncTableJObj["accountId"] = _Variables.AccountID.ToString();

            try
            {                
                string syncTableData = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getSyncTable", syncTableJObj);
               
                string responseContent = FormatResponseContent(syncTableData);
                List<syncTable> syncTableObj;
                if (!string.IsNullOrWhiteSpace(responseContent) && responseContent.Equals("Invalid UUID"))
                {
                    syncTableObj = new List<syncTable>();
                }
                else
                {
                    syncTableObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<syncTable>>(syncTableData);
                }

                //if compareLocalDb is true... proceed with incremental db download
                if (compareLocalDb == true)
                {
                    DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep1StatusOne + ": 10%";
                    DefaultDownloadStatusTwoLbl = AppResources.LblTableComparison + ": 100%";

                    incrementalDBDownload = new ArrayList();

                    foreach (syncTable st in syncTableObj)
                    {
                        List<syncTable> selectSyncObj = await App.Database.QuerySyncTable("SELECT SyncTable, SyncId, AccountId, KeyValue FROM syncTable WHERE SyncTable = ? and AccountId = ? and KeyValue = ?", st.SyncTable, st.AccountId.ToString(), st.KeyValue);

                        if (selectSyncObj.Count == 0)
                        {
                            syncTable stnew = new syncTable();
                            stnew.AccountId = st.AccountId;
                            stnew.SyncTable = st.SyncTable;
                            stnew.KeyValue = st.KeyValue;
                            // A key with no local row gets SyncId 0.
                            stnew.SyncId = 0;
                            incrementalDBDownload.Add(stnew);
                        }
                        else
                        {
                            foreach (syncTable sl in selectSyncObj)
                            {
                                if (sl.SyncId != st.SyncId)
                                {
                                    syncTable slnew = new syncTable();
                                    slnew.AccountId = st.AccountId;
                                    slnew.SyncTable = st.SyncTable;
                                    slnew.KeyValue = st.KeyValue;
                                    // This sends the local SyncId, not the server's, so the server
                                    // can return changes made after the version this device holds.
                                    // Each local row whose id differs adds its own entry, so
                                    // duplicate local rows give duplicate entries.
                                    slnew.SyncId = sl.SyncId;
                                    incrementalDBDownload.Add(slnew);
                                }
                            }
                        }
                    }

                    // This call is inside the try, so a failure anywhere in the incremental chain
                    // shows the sync-table alert.
                    await LoadIncrementalDBDownload(0);
                }
                else
                {
                    // On the full download path the server rows replace the local sync table
                    // wholesale. They become the baseline that a later call with compareLocalDb
                    // true compares against.
                    await App.Database.DropSyncTablesAsync();

                    foreach (syncTable st in syncTableObj)
                    {
                        await App.Database.SaveSyncTablesAsync(st);
                    }

                    _Variables.DBDownload = DateTime.Now.ToString("MM/dd/yyyy");

                    DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep10StatusOne + ": 100%";
                    DefaultDownloadStatusTwoLbl = AppResources.LblDownloadComplete;

                    _DownloadDefaultStarted = 0;
                    _Variables.Downloading = _DownloadDefaultStarted;

                    this.IsBusy = false;
                }
            }
            catch (Exception e)
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.SyncTableErrorMsg, AppResources.BtnOkay);
            }
        }


        /// <summary>
        /// This processes incrementalDBDownload one entry at a time, and the category and
        /// subcategory paths call back here with the next index. Only the three table names below
        /// are handled.
        /// </summary>
        private async Task LoadIncrementalDBDownload(int syncTableIndex)
        {
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep2StatusOne + ": 10%";
            DefaultDownloadStatusTwoLbl = AppResources.LblProcessingChanges + ": 0%";

            // With an empty list Count - 1 is -1, so index 0 goes straight to the finishing
            // branch.
            if (syncTableIndex <= incrementalDBDownload.Count - 1) {
                syncTable st = (syncTable)this.incrementalDBDownload[syncTableIndex];

                if (st.SyncTable == "Category")
                {
                    await LoadChecklistsIncremental(syncTableIndex, 0, st.KeyValue, 0, st.SyncId);

                    // This runs only after LoadChecklistsIncremental returns, and that call chains
                    // through every later sync entry and LoadJobTypes first. So this category's
                    // archive deletes happen after the rest of the incremental download has
                    // finished.
                    await LoadCategoryArchive(st.KeyValue, st.SyncId);
                }
                else if (st.SyncTable == "SubCategory")
                {
                    await LoadSubCategoryArchive(syncTableIndex, st.KeyValue, st.SyncId);
                }
                else if (st.SyncTable == "Customer")
                {
                    await LoadCompanyIncremental(syncTableIndex, st.SyncId);

                    // As in the category case, the customer archive deletes run only once
                    // LoadCompanyIncremental has returned.
                    await LoadCustomerArchive(st.SyncId);
                }
            }
            else
            {
                DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep2StatusOne + ": 20%";
                DefaultDownloadStatusTwoLbl = AppResources.LblProcessingChanges + ": 100%";

                await LoadJobTypes();
            }
        }

        /// <summary>
        /// This fetches incremental checklist data for one report type: categories when cid is 0,
        /// otherwise the subcategories of category cid.
        /// </summary>
        private async Task LoadChecklistsIncremental(int syncTableIndex, int catIndex, string rpt, int cid, int syncId)
        {

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep2StatusOne + ": 15%";
            DefaultDownloadStatusTwoLbl = AppResources.LblProcessingChanges + ": 50%";

            Dictionary<string, string> jObj2 = new Dictionary<string, string>();

            jObj2["uuid"] = _Variables.UUID;
            jObj2["userid"] = _Variables.Userid;
            jObj2["reporttype"] = rpt;
            jObj2["catid"] = cid.ToString();
            jObj2["syncId"] = syncId.ToString();

            string catsWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getinspectionlistsInc", jObj2);

            // A cid of 0 fetches the category list for the report type; any other value fetches
            // the subcategories of category cid. A category whose c is 0 would therefore take the
            // category branch again.
            if (cid == 0)
            {
                // catsObj is a field because getInspectionSubCatsInc walks it by index across
                // several awaited calls. Reassigning it here replaces the list that walk uses.
                catsObj = null;

                catsObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<wsCat>>(catsWebService);

                await LoadChecklistsCatIncremental(syncTableIndex, cid);
            }
            else
            {
                List<wsSubCat> subCatsObj = null;

                subCatsObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<wsSubCat>>(catsWebService);

                await LoadChecklistsSubCatIncremental(syncTableIndex, catIndex, subCatsObj, cid);
            }

        }

        private async Task LoadCategoryArchive(string rpt, int syncId)
        {
            Dictionary<string, string> jArcObj = new Dictionary<string, string>();

            string categoryArchiveWebService;

            ArrayList queries = new ArrayList();

            jArcObj["uuid"] = _Variables.UUID;
            jArcObj["userId"] = _Variables.Userid;
            jArcObj["reportType"] = rpt;
            jArcObj["accountId"] = _Variables.AccountID.ToString();
            jArcObj["syncId"] = syncId.ToString();

            categoryArchiveWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getCategoryArchive", jArcObj);

            List<CategoryArchive> categoryArchiveObj = null;

            categoryArchiveObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CategoryArchive>>(categoryArchiveWebService);

            foreach (CategoryArchive cat in categoryArchiveObj)
            {
                // Removing an archived category also removes all of its subcategories.
                queries.Add("DELETE FROM cat WHERE c = " + cat.CatId.ToString());
                queries.Add("DELETE FROM subcat WHERE c = " + cat.CatId.ToString());
            }

            // All deletes for one archive response go in a single ExecuteTrans call, which is
            // skipped when the list is empty.
            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }
        }

        private async Task LoadSubCategoryArchive(int syncTableIndex, string rpt, int syncId)
        {
            Dictionary<string, string> jArcObj = new Dictionary<string, string>();

            string subCategoryArchiveWebService;

            ArrayList queries = new ArrayList();

            jArcObj["uuid"] = _Variables.UUID;
            jArcObj["userId"] = _Variables.Userid;
            jArcObj["reportType"] = rpt;
            jArcObj["accountId"] = _Variables.AccountID.ToString();
            jArcObj["syncId"] = syncId.ToString();

            subCategoryArchiveWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getSubCategoryArchive", jArcObj);

            List<SubCategoryArchive> subCategoryArchiveObj = null;

            subCategoryArchiveObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SubCategoryArchive>>(subCategoryArchiveWebService);

            foreach (SubCategoryArchive sc in subCategoryArchiveObj)
            {
                queries.Add("DELETE FROM subcat WHERE s = " + sc.SubCatId.ToString());
            }

            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }

            // Unlike the category and customer archive methods, this one advances to the next sync
            // entry itself. The SubCategory branch depends on this call to keep the chain going.
            await LoadIncrementalDBDownload(syncTableIndex + 1);
        }

        private async Task LoadCustomerArchive(int syncId)
        {
            Dictionary<string, string> jArcObj = new Dictionary<string, string>();

            string customerArchiveWebService;

            ArrayList queries = new ArrayList();

            jArcObj["uuid"] = _Variables.UUID;
            jArcObj["userId"] = _Variables.Userid;
            jArcObj["accountId"] = _Variables.AccountID.ToString();
            jArcObj["syncId"] = syncId.ToString();

            customerArchiveWebService = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getCustomerArchive", jArcObj);

            List<companyArchive> customerArchiveObj = null;

            customerArchiveObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<companyArchive>>(customerArchiveWebService);

            foreach (companyArchive cmp in customerArchiveObj)
            {
                queries.Add("DELETE FROM company WHERE i = " + cmp.CustomerId.ToString());
            }

            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }

        }

        /// <summary>
        /// This inserts new categories and updates existing ones, then walks catsObj to fetch each
        /// category's subcategories.
        /// </summary>
        private async Task LoadChecklistsCatIncremental(int syncTableIndex, int cid)
        {
            ArrayList queries = new ArrayList();

            foreach (wsCat cat in catsObj)
            {
                if ((await App.Database.QueryCatTable("SELECT * FROM cat WHERE c = ?", cat.c.ToString())).Count == 0)
                {
                    // Names are escaped by doubling quotes, and cn and r must not be null because
                    // Replace would throw. New rows get -1 for j and jc, an empty m and 'N' for i.
                    queries.Add("INSERT INTO cat(c, n, r, j, jc, m, i, s) VALUES(" + cat.c.ToString() + ", '" + cat.cn.Replace("'", "''") + "', '" + cat.r.Replace("'", "''") + "', " + (-1).ToString() + ", " + (-1).ToString() + ", '', 'N'," + SqlLiteral(cat.cs) + ")");
                }
                else
                {
                    // An existing category keeps its other columns; only n and s are refreshed.
                    queries.Add("UPDATE cat SET n = '" + cat.cn.Replace("'", "''") + "', s = " + SqlLiteral(cat.cs) + " WHERE c = " + cat.c.ToString());
                }
            }

            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }

            // With no categories there are no subcategories to fetch, so the walk goes straight to
            // the next sync entry.
            if (catsObj.Count > 0)
            {
                await getInspectionSubCatsInc(syncTableIndex, 0);
            }
            else
            {
                await LoadIncrementalDBDownload(syncTableIndex + 1);
            }
        }

        private async Task getInspectionSubCatsInc(int syncTableIndex, int catIndex)
        {
            if (catIndex <= catsObj.Count - 1)
            {
                wsCat cat = this.catsObj[catIndex];

                int syncId = 0;

                // The SubCategory sync id is looked up by report type only, and the first row
                // wins. With no row, 0 is sent.
                List<syncTable> st = await App.Database.QuerySyncTable("SELECT SyncTable, SyncId, AccountId, KeyValue FROM syncTable WHERE SyncTable = ? and KeyValue = ?", "SubCategory", cat.r);
                if (st.Count > 0)
                {
                    syncId = st[0].SyncId;
                }

                await LoadChecklistsIncremental(syncTableIndex, catIndex, cat.r, cat.c, syncId);
            }
            else
            {
                await LoadIncrementalDBDownload(syncTableIndex + 1);
            }
        }

        private async Task LoadChecklistsSubCatIncremental(int syncTableIndex, int catIndex, List<wsSubCat> subCatsObj, int cid)
        {
            ArrayList queries = new ArrayList();

            foreach (wsSubCat subCat in subCatsObj)
            {
                if ((await App.Database.QuerySubCatTable("SELECT * FROM subcat WHERE s = ?", subCat.s.ToString())).Count == 0)
                {
                        // New subcategories start with -1 for j and jc, 'N' for i, yb and nb, and
                        // 0 for p, f and m. sn and nr must not be null.
                        queries.Add("INSERT INTO subcat(s, c, n, i, j, jc, yb, nb, p, f, m, st, nr) VALUES(" + subCat.s.ToString() + "," + subCat.c.ToString() + ",'" + subCat.sn.Replace("'", "''") + "', 'N'," + (-1).ToString() + "," + (-1).ToString() + ",'N','N'," + 0.ToString() + "," + 0.ToString() + "," + 0.ToString() + "," + SqlLiteral(subCat.ss) + ",'" + subCat.nr.Replace("'", "''") + "')");
                }
                else
                {
                    // An existing subcategory keeps its other columns; only n, st and nr are
                    // refreshed.
                    queries.Add("UPDATE subcat SET n = '" + subCat.sn.Replace("'", "''") + "', st = " + SqlLiteral(subCat.ss) + ", nr = '" + subCat.nr.Replace("'", "''") + "' WHERE s = " + subCat.s.ToString());

                }
            }

            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }

            // This advances to the next category. Once catIndex passes the end of catsObj,
            // getInspectionSubCatsInc moves on to the next sync entry.
            await getInspectionSubCatsInc(syncTableIndex, catIndex + 1);

        }

        /// <summary>
        /// This wraps a value as a SQL string literal with single quotes doubled, e.g. O'Brien
        /// becomes 'O''Brien'. Convert.ToString gives an empty string for null, so null becomes ''.
        /// </summary>
        private static string SqlLiteral(object value)
        {
            return "'" + Convert.ToString(value).Replace("'", "''") + "'";
        }

    }
}
