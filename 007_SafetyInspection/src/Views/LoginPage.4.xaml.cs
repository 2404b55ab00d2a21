using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SafetyInspection.Models;
using SafetyReports.Resources;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using Sri.Xamarin.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// First step of the upload chain. Each step awaits the next, in this order: responsible
        /// parties, sub categories, comments, pictures, signatures, then the local id remap. An
        /// exception in any step ends the chain before the remap and before _Syncing is reset.
        /// </summary>
        private async Task LoadJobRPsToSync(string newJobId)
        {
            String            rpList = "";
            String            subList = "";
            List<jobs>        jList  = await App.Database.QueryJobsTable("SELECT scl FROM jobs WHERE j = ?",SelectedJobToSync.Value);

            rpList = "";

            foreach (jobs j in jList)
            {
                // The query filters on one job id, so at most one row is expected; with several
                // rows the last one's scl wins.
                rpList = j.scl;
            }

            if (rpList != "")
            {
                // scl holds '^'-separated entries, and the id is the text before the first '~'.
                // For example "12~A^34~B^" gives subList "12,34". Empty entries and entries
                // without '~' are skipped.
                String[] rpArray = rpList.Split('^');

                foreach (String rp in rpArray)
                {
                    if (rp != "" && rp.IndexOf("~") > -1)
                    {
                        if (subList == "")
                        {
                            subList = rp.Split('~')[0];
                        }
                        else
                        {
                            subList += "," + rp.Split('~')[0];
                        }
                    }
                }
            }

            if (subList != "")
            {
                // The sync log is built as HTML, so line breaks are <br/>.
                _SyncLog += "<br/>Sub Contractor List: " + subList;

                Dictionary<string, string> post = new Dictionary<string, string>();
                post["uuid"]   = _Variables.UUID;
                post["userid"] = _Variables.Userid;
                post["rpList"]  = subList;

                // A positive id means the server already has this job; zero or negative means it
                // exists only locally, and newJobId is sent instead. int.Parse throws if the value
                // is not numeric.
                if(int.Parse(SelectedJobToSync.Value) > 0)
                {
                    post["jobid"] = SelectedJobToSync.Value;
                }
                else
                {
                    post["jobid"] = newJobId;
                }

                using (var http = new HttpClient())
                {
                    FormUrlEncodedContent content = new FormUrlEncodedContent(post);
                    var response = await http.PostAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/updaterespparty", content);

                    string _Content = await _RestService.GetJsonString(response);
                    _Content = _Content.Replace("\r\n", "")
                        .Replace("\"", "")
                        .Replace("/g", "");


                    SyncInspectionStatusOneLbl = AppResources.LblGettingJobSubCats;

                    await LoadJobSubCatsToSync(newJobId);
                }
            }
            else
            {
                SyncInspectionStatusOneLbl = AppResources.LblGettingJobSubCats;
                await LoadJobSubCatsToSync(newJobId);
            }

        }

        /// <summary>
        /// Each category is posted in its own request, in jobcat.t order, together with all of its
        /// sub categories serialized as JSON.
        /// </summary>
        private async Task LoadJobSubCatsToSync(string newJobId)
        {
            List<jobcat> cList = await App.Database.QueryJobCatTable("SELECT mj, c, n, r, i, jc, m, j, t FROM jobcat WHERE mj = ? ORDER BY t", SelectedJobToSync.Value);

            if (cList.Count > 0)
            {
                foreach (jobcat jc in cList)
                {
                    
                    string catId              = jc.c.ToString();
                    string catComments        = jc.m;
                     
                    // The LEFT OUTER JOIN still sends sub categories that have no matching subcat
                    // row; their n is then null.
                    List<jobsubcat> subCatsList = await App.Database.QueryJobSubCatTable(@"SELECT jobsubcat.mj, jobsubcat.s, jobsubcat.c, subcat.n, jobsubcat.i, jobsubcat.pi, jobsubcat.yb, 
                                                                                jobsubcat.nb, jobsubcat.p, jobsubcat.f, jobsubcat.op, jobsubcat.of, jobsubcat.m, jobsubcat.t, jobsubcat.u, 
                                                                                jobsubcat.jc, jobsubcat.ic, jobsubcat.iv, jobsubcat.ip, jobsubcat.scl, jobsubcat.udfOne, jobsubcat.udfTwo, jobsubcat.ii, jobsubcat.im
                                                                                FROM jobsubcat
                                                                                LEFT OUTER JOIN subcat ON jobsubcat.s = subcat.s
																				WHERE jobsubcat.mj = ? and jobsubcat.c = ? ORDER BY jobsubcat.t, jobsubcat.ii", SelectedJobToSync.Value, catId);


                    List<subCatSync> subCatList = new List<subCatSync>();

                    foreach (jobsubcat jsc in subCatsList)
                    {
                        // Null yb or nb is sent as an empty string rather than null.
                        string yb = "";
                        if (jsc.yb != null)
                        {
                            yb = jsc.yb;
                        }
                        string nb = "";
                        if (jsc.nb != null)
                        {
                            nb = jsc.nb;
                        }
                        // Platform name and app version joined by '*'.
                        string pf  = Device.RuntimePlatform + "*" + Variables.AppVer;

                        subCatSync subCat = new subCatSync();
                        subCat.pi   = jsc.pi;
                        subCat.yb   = yb;
                        subCat.nb   = nb;
                        subCat.s    = jsc.s.ToString();
                        subCat.pc   = jsc.p.ToString();
                        subCat.fc   = jsc.f.ToString();
                        subCat.opc  = jsc.op.ToString();
                        subCat.ofc  = jsc.of.ToString();
                        subCat.c    = jsc.c.ToString();
                        subCat.jc   = jsc.jc.ToString();
                        // The category comment is copied onto every sub category row; the
                        // request's own comments field is sent empty.
                        subCat.cm   = catComments;
                        subCat.ic   = jsc.ic;
                        subCat.iv   = jsc.iv;
                        subCat.ip   = jsc.ip.ToString();
                        subCat.scl  = jsc.scl;
                        subCat.udfOne = jsc.udfOne;
                        subCat.udfTwo = jsc.udfTwo;
                        subCat.ii     = jsc.ii.ToString();
                        subCat.pf   = pf;
                        subCat.im   = jsc.im.ToString();

                        // Only a negative local id takes newJobId here; otherwise the row's own mj
                        // is used.
                        if (int.Parse(SelectedJobToSync.Value) < 0)
                        {
                            subCat.j    = newJobId;
                        }
                        else
                        {
                            subCat.j    = jsc.mj.ToString();
                        }

                        subCatList.Add(subCat);
                    }

                    List<jobs> jobList = await App.Database.QueryJobsTable("SELECT t FROM jobs WHERE j = ?", SelectedJobToSync.Value);

                    _SyncLog += "<br/>Update Sub Cats: ";
                    _SyncLog += "<br/>CatId: " + catId;

                    SyncInspectionStatusOneLbl = AppResources.LblUpdatingSubCats;

                    Dictionary<string, string> post = new Dictionary<string, string>();

                    post["userid"]          = _Variables.Userid;

                    // newJobId is used only when the local id is not positive and the server id is
                    // positive.
                    if (int.Parse(SelectedJobToSync.Value) <= 0 && int.Parse(newJobId) > 0)
                    {
                        post["jobid"]           = newJobId;
                    }
                    else
                    {
                        post["jobid"]           = SelectedJobToSync.Value;
                    }

                    post["catid"]              = catId;
                    post["jsonObj"]            = JsonConvert.SerializeObject(subCatList);

                    post["comments"]           = "";
                    post["uuid"]               = _Variables.UUID;
                    // Needs a jobs row for this id; with none, jobList[0] throws.
                    post["jobType"]            = jobList[0].t;
                    post["accountID"]          = _Variables.AccountID.ToString();

                    using (var http = new HttpClient())
                    {
                        FormUrlEncodedContent content = new FormUrlEncodedContent(post);
                        var response = await http.PostAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/updatesubcatsJobType", content);
                        string _Content = await _RestService.GetJsonString(response);
                        _Content = _Content.Replace("\r\n", "")
                            .Replace("\"", "")
                            .Replace("/g", "");
                    }
                }

                SyncInspectionStatusOneLbl = AppResources.LblUpdatedSubCats;
                await LoadJobCommentsToSync(newJobId);

            }
            else
            {
                await LoadJobCommentsToSync(newJobId);
            }
        }

        /// <summary>
        /// Rows are copied over one another, so only the last row is sent. With no rows, a default
        /// UpdateJobComments is still posted as a one-element list.
        /// </summary>
        private async Task LoadJobCommentsToSync(string newJobId)
        {
            UpdateJobComments        commentsJson = new UpdateJobComments();
            SyncInspectionStatusOneLbl = AppResources.LblGettingJobComments;
            List<jobcomments> jCommentsList = await App.Database.QueryJobsCommentsTable("SELECT j, cc, dm, pm, cm, ne, nc, mo, mt FROM jobcomments WHERE j = ?", SelectedJobToSync.Value);

            foreach (jobcomments jc in jCommentsList)
            {
                commentsJson.c  = jc.cc;
                commentsJson.dm = jc.dm;
                commentsJson.pm = jc.pm;
                commentsJson.cm = jc.cm;
                commentsJson.ne = jc.ne.ToString();
                commentsJson.nc = jc.nc.ToString();
                commentsJson.m  = jc.mo;
                commentsJson.mm = jc.mt;
            }

            SyncInspectionStatusOneLbl = AppResources.LblSavingJobComments;

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["uuid"]    = _Variables.UUID;

            if (int.Parse(SelectedJobToSync.Value) > 0)
            {
                post["jobid"]   = SelectedJobToSync.Value;
            }
            else
            {
                post["jobid"]   = newJobId;
            }

            post["userid"]  = _Variables.Userid;
            post["syskey"]  = "YOUR_SYSKEY";
            post["jsonObj"] = JsonConvert.SerializeObject(new List<UpdateJobComments>() { commentsJson });

            _SyncLog += "<br/>Update Job Comments";

            using (var http = new HttpClient())
            {
                FormUrlEncodedContent content = new FormUrlEncodedContent(post);
                var response = await http.PostAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/updatejobcomments", content);
                string _Content = await _RestService.GetJsonString(response);
                _Content = _Content.Replace("\r\n", "")
                    .Replace("\"", "")
                    .Replace("/g", "");

                SyncInspectionStatusOneLbl = AppResources.LblLoadingJobPics;
                await LoadJobPicsToSync(newJobId);
            }
        }

        private async Task LoadJobPicsToSync(string newJobId)
        {
            SyncInspectionStatusOneLbl = AppResources.LblGettingJobPictures;
            // Only pictures still flagged f = 'Y' are uploaded.
            List<jobpics> jPicsList = await App.Database.QueryJobPicsTable("SELECT r, j, u, d, p, n, f, s, del, ii, f FROM jobpics WHERE j = ? AND f = 'Y'",SelectedJobToSync.Value);

            _SyncLog += "<br/>Job Pics: " + JsonConvert.SerializeObject(jPicsList);

            foreach (jobpics jp in jPicsList)
            {
                SyncInspectionStatusOneLbl = AppResources.LblSavingJobPictures;

                string imgLoc = jp.n;

                // The stored full path may no longer exist. This rebuilds it from the file name
                // under the current folder, so "/old/dir/img1.jpg" becomes GetFolderPath() +
                // "/img1.jpg". The stored path must contain a '/'; otherwise Substring gets a
                // start of -1 and throws.
                if(System.IO.File.Exists(imgLoc) == false)
                {
                    imgLoc = _Variables.GetFolderPath() + imgLoc.Substring(imgLoc.LastIndexOf("/"), imgLoc.Length - imgLoc.LastIndexOf("/"));
                }

                // Files missing in both places are skipped without an error.
                if (System.IO.File.Exists(imgLoc))
                {
                    byte[] imageBytes = System.IO.File.ReadAllBytes(imgLoc);

                    string jobId = "0";

                    if (int.Parse(SelectedJobToSync.Value) > 0)
                    {
                        jobId = SelectedJobToSync.Value;
                    }
                    else
                    {
                        jobId = newJobId;
                    }

                    _SyncLog += "<br/>Update Job Pic: " + jp.r.ToString();

                    string _PicSr = "0";

                    // A picture with a non-positive r is sent with "0".
                    if (jp.r > 0)
                        _PicSr = jp.r.ToString();

                    var result = await _RestService.UpdatePhotoAsync(jobId, jp.s.ToString(), _PicSr, jp.d, imageBytes, jp.ii.ToString());
                }
            }

            await LoadJobSignaturesToSync(newJobId);
        }

        /// <summary>
        /// Each job can carry two signature images, sent with the codes "11" and "22". An empty
        /// path skips that signature, and each path goes through the same fallback as the pictures.
        /// </summary>
        private async Task LoadJobSignaturesToSync(string newJobId)
        {
            SyncInspectionStatusOneLbl = AppResources.LblGettingJobSignatures;
            List<jobs> jobList = await App.Database.QueryJobsTable("SELECT sinp, siURL, sid, sinpt, siURLt, sidt FROM jobs WHERE j = ?", SelectedJobToSync.Value);

            _SyncLog += "<br/>Job Signatures: " + JsonConvert.SerializeObject(jobList);

            foreach (jobs job in jobList)
            {
                SyncInspectionStatusOneLbl = AppResources.LblSavingJobSignature;

                string jobId = "0";

                if (int.Parse(SelectedJobToSync.Value) > 0)
                {
                    jobId = SelectedJobToSync.Value;
                }
                else
                {
                    jobId = newJobId;
                }

                if (job.sinp != "")
                {
                    string imgLoc = job.sinp;

                    if (System.IO.File.Exists(imgLoc) == false)
                    {
                        imgLoc = _Variables.GetFolderPath() + imgLoc.Substring(imgLoc.LastIndexOf("/"), imgLoc.Length - imgLoc.LastIndexOf("/"));
                    }

                    if (System.IO.File.Exists(imgLoc))
                    {
                        byte[] imageBytes = System.IO.File.ReadAllBytes(imgLoc);

                        _SyncLog += "<br/>Update Job Signature";
                        var result = await _RestService.UpdateSigAsync(jobId, "11", imageBytes);
                    }
                }

                if (job.sinpt != "")
                {
                    string imgLocTwo = job.sinpt;

                    if (System.IO.File.Exists(imgLocTwo) == false)
                    {
                        imgLocTwo = _Variables.GetFolderPath() + imgLocTwo.Substring(imgLocTwo.LastIndexOf("/"), imgLocTwo.Length - imgLocTwo.LastIndexOf("/"));
                    }

                    if (System.IO.File.Exists(imgLocTwo))
                    {
                        byte[] imageBytes = System.IO.File.ReadAllBytes(imgLocTwo);

                        _SyncLog += "<br/>Update Job Signature";
                        var result = await _RestService.UpdateSigAsync(jobId, "22", imageBytes);
                    }
                }
            }

            // Local ids are remapped only here, at the very end, because every earlier step looks
            // rows up by SelectedJobToSync.Value. Moving this earlier would make the later queries
            // find nothing. The local id is below 1 and the server id is above 0, so for example
            // every row with j = -3 becomes j = 1452 in all five tables.
            ArrayList sqlArray = new ArrayList();
            int oldId = int.Parse(SelectedJobToSync.Value);

            if (oldId < 1 && int.Parse(newJobId) > 0)
            {
                int newId = int.Parse(newJobId);
                sqlArray.Add("UPDATE jobs SET u = 'N', j = " + newId + " WHERE j = " + oldId);
                sqlArray.Add("UPDATE jobsubcat SET mj = " + newId + ", j = " + newId + " WHERE mj = " + oldId);
                sqlArray.Add("UPDATE jobcat SET mj = " + newId + ", j = " + newId + " WHERE mj = " + oldId);
                // Clears f on all of the job's pictures, whether or not each file was found and
                // uploaded, so the next sync's f = 'Y' query skips them.
                sqlArray.Add("UPDATE jobpics SET f = 'N', j = " + newId + " WHERE j = " + oldId);
                sqlArray.Add("UPDATE jobcomments SET j = " + newId + " WHERE j = " + oldId);
            }
            else
            {
                // The job already had a server id, so only the pending flags are cleared: u on the
                // job and f on its pictures.
                sqlArray.Add("UPDATE jobs SET u = 'N' WHERE j = " + oldId);
                sqlArray.Add("UPDATE jobpics SET f = 'N' WHERE j = " + oldId);
            }

            if (sqlArray.Count > 0)
            {
                await App.Database.ExecuteTrans(sqlArray);
                sqlArray = new ArrayList();
            }

            SyncInspectionStatusOneLbl = AppResources.LblSyncInspectionStatusOne;
            // Reached only when every earlier step in the chain completed without throwing.
            _Syncing = 0;
            _SyncLog += "<br/><br/>SYNC COMPLETE!";
            await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.SyncedSuccessMsg, AppResources.BtnOkay);
            
            
            // Reloads the sync list after the local rows have been updated.
            await LoadJobsToSync();



            // Assumes the main page is an AppShell whose current page is a BottomTabsPage. If
            // either cast yields null, this line throws.
            var curPage = (Application.Current.MainPage as AppShell).CurrentPage as BottomTabsPage;
            curPage.UpdateHeader();

        }

        /// <summary>
        /// Starts the default download chain. Each loader awaits the next, and the progress labels
        /// are set to fixed percentages at each step.
        /// </summary>
        private async Task DownloadDefaultDatabases()
        {
            if (await _Variables.HasNetwork(true))
            {
                // Downloading is set to 1 before any table is dropped; without network nothing is
                // dropped or downloaded.
                _DownloadDefaultStarted = 1;
                _Variables.Downloading  = _DownloadDefaultStarted;
                _Variables.DBDownload   = "";

                // Type "2" keeps company, cat, subcat and the job bank tables; any other value
                // drops everything. The tables are dropped before reloading, so a failed download
                // leaves them empty.
                if (SelectedDownloadType.Value == "2")
                {
                    await App.Database.DropCatTypeAsync();
                    await App.Database.DropJobTypesAsync();
                    await App.Database.DropAccountSettingsAsync();
                    await App.Database.DropSeverityRatingsAsync();
                    await App.Database.DropContributingFactorsAsync();
                    await App.Database.DropResponsiblePartiesAsync();
                    await App.Database.DropResponsiblePartiesCustomerExcludesAsync();
                    await App.Database.DropResponsiblePartiesCustomerIncludesAsync();

                    await LoadChecklists();
                }
                else
                {
                    await App.Database.DropCatTypeAsync();
                    await App.Database.DropCompanyAsync();
                    await App.Database.DropCatAsync();
                    await App.Database.DropSubCatAsync();
                    await App.Database.DropJobTypesAsync();
                    await App.Database.DropAccountSettingsAsync();
                    await App.Database.DropSeverityRatingsAsync();
                    await App.Database.DropContributingFactorsAsync();
                    await App.Database.DropResponsiblePartiesAsync();
                    await App.Database.DropResponsiblePartiesCustomerExcludesAsync();
                    await App.Database.DropResponsiblePartiesCustomerIncludesAsync();
                    await App.Database.DropJobBankGroupsAsync();
                    await App.Database.DropJobBankJobsAsync();
                    await App.Database.DropJobBankCommentsAsync();
                    await App.Database.DropJobBankJobsGroupsXrefAsync();

                    DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep1StatusOne + ": 0%";
                    DefaultDownloadStatusTwoLbl = AppResources.LblInspectionLists + ": 0%";


                    await LoadChecklists();
                }
            }
        }

        /// <summary>
        /// First download step; it fills checklistArrayList, which LoadCustomers walks later.
        /// </summary>
        private async Task LoadChecklists()
        {
            Dictionary<string, string> post = new Dictionary<string, string>();
            post["uuid"]    = _Variables.UUID;
            post["userid"]  = _Variables.Userid;

            try
            {
                var _Content = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getcategorytypes", post);
                List<cattype> _Items = null;

                // Quotes and line breaks are stripped only for the "Invalid UUID" comparison.
                // Deserialization below uses the raw _Content, because removing quotes would break
                // the JSON.
                string content = FormatResponseContent(_Content);

                if (!string.IsNullOrWhiteSpace(content) && content.Equals("Invalid UUID"))
                {
                    _Items = new List<cattype>();
                }
                else
                {
                    // An "Invalid UUID" reply becomes an empty list, so the step saves nothing but
                    // the chain still moves on.
                    _Items = JsonConvert.DeserializeObject<List<cattype>>(_Content);
                }

                checklistArrayList = new ArrayList();

                foreach (cattype ct in _Items)
                {
                    await App.Database.SaveCatTypeAsync(ct);
                    checklistArrayList.Add(ct);
                }

            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.LoadChecklistErrorMsg, AppResources.BtnOkay);
            }

            // Type "2" skips customers and checklist categories, which matches the tables left in
            // place in DownloadDefaultDatabases, and goes to LoadSyncTable instead.
            if (SelectedDownloadType.Value == "2")
            {
                DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep1StatusOne + ": 0%";
                DefaultDownloadStatusTwoLbl = AppResources.LblSyncTable + ": 0%";

                await LoadSyncTable(true);

            }else
            {
                DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep1StatusOne + ": 10%";
                DefaultDownloadStatusTwoLbl = AppResources.LblInspectionLists + ": 100%";
                await LoadCustomers();
            }

            
        }

        /// <summary>
        /// Example: "\"Invalid UUID\"\r\n" becomes "Invalid UUID". Every "/g" is removed as well.
        /// </summary>
        private string FormatResponseContent(String content)
        {
          return  content.Replace("\r\n", "")
                .Replace("\"", "")
                .Replace("/g", "");
        }

        /// <summary>
        /// Also loads every checklist type's categories, then continues to job types.
        /// </summary>
        private async Task LoadCustomers()
        {
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep2StatusOne + ": 10%";
            DefaultDownloadStatusTwoLbl = AppResources.LblCompanyLists + ": 0%";

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["uuid"]    = _Variables.UUID;
            post["userid"]  = _Variables.Userid;
            post["syskey"]  = "YOUR_SYSKEY";

            try
            {
                var _Content = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getcustomers", post);
                _Content.RemoveXmlElements();
                List<company> _Items = null;

                string content = FormatResponseContent(_Content);

                if (!string.IsNullOrWhiteSpace(content) && content.Equals("Invalid UUID"))
                {
                    _Items = new List<company>();
                }
                else
                {
                    _Items = JsonConvert.DeserializeObject<List<company>>(_Content);
                }

                foreach (company cs in _Items)
                {
                    await App.Database.SaveCompanyAsync(cs);
                }

            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.LoadCustomerErrorMsg, AppResources.BtnOkay);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep2StatusOne + ": 20%";
            DefaultDownloadStatusTwoLbl = AppResources.LblCompanyLists + ": 100%";

            // The overall label stays at 30% for every checklist type; only the second label names
            // the type being loaded.
            foreach (cattype ct in checklistArrayList)
            {
                DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep3StatusOne + ": 30%";
                DefaultDownloadStatusTwoLbl = ct.n + AppResources.LblCatsSubs + " : 0%";

                await LoadChecklistCategoriesAndSubCategories(ct);
            }

            await LoadJobTypes();
        }

        /// <summary>
        /// catid "0" is sent with the checklist type's r.
        /// </summary>
        private async Task LoadChecklistCategoriesAndSubCategories(cattype ct)
        {
            Dictionary<string, string> post = new Dictionary<string, string>();
            post["userid"]          = _Variables.Userid;
            post["uuid"]            = _Variables.UUID;
            post["reporttype"]      = ct.r;
            post["catid"]           = "0";

            try
            {
                var _Content = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getCatsAndSubs", post);
                _Content.RemoveXmlElements();
                List<catDownload> _Items = null;

                string content = FormatResponseContent(_Content);

                if (!string.IsNullOrWhiteSpace(content) && content.Equals("Invalid UUID"))
                {
                    _Items = new List<catDownload>();
                }
                else
                {
                    _Items = JsonConvert.DeserializeObject<List<catDownload>>(_Content);
                }

                ArrayList sqlArray = new ArrayList();

                foreach (catDownload c in _Items)
                {

                    // Text values have single quotes doubled for the SQL literal, so "Bob's" is
                    // written as 'Bob''s'. Numeric ids go in unquoted. j and jc are written as -1.
                    sqlArray.Add("INSERT INTO cat(c, n, r, j, jc, m, i, s) VALUES(" + c.c.ToString() + ", '" + c.cn.Replace("'", "''") + "', '" + c.r.Replace("'", "''") + "', " + (-1).ToString() + ", " + (-1).ToString() + ", '', 'N','" + c.cs.ToString().Replace("'", "''") + "')");

                    foreach (wsSubCat sc in c.subCats)
                    {
                        // New sub categories start with yb and nb set to 'N' and with p, f and m
                        // set to 0.
                        sqlArray.Add("INSERT INTO subcat(s, c, n, i, j, jc, yb, nb, p, f, m, st, nr) VALUES(" + sc.s.ToString() + ", " + sc.c.ToString() + ", '" + sc.sn.Replace("'", "''") + "', 'N', " + (-1).ToString() + ", " + (-1).ToString() + ", 'N', 'N', " + (0).ToString() + ", " + (0).ToString() + ", " + (0).ToString() + ", '" + sc.ss.ToString().Replace("'", "''") + "', '" + sc.nr.Replace("'", "''") + "')");
                    }
                }

                // All inserts for one checklist type are passed in a single ExecuteTrans call; a
                // failure alerts, and the caller goes on to the next type.
                await App.Database.ExecuteTrans(sqlArray);

                DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep3StatusOne + ": 30%";
                DefaultDownloadStatusTwoLbl = ct.n + " -  " + AppResources.LblCatsSubs + ": 100%";

            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.LoadChecklitCatgSubCatgMsg, AppResources.BtnOkay);
            }
        }

        private async Task LoadJobTypes()
        {
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep4StatusOne + ": 30%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobTypeLists + ": 0%";

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["uuid"]        = _Variables.UUID;
            post["userid"]      = _Variables.Userid;
            post["accountID"]   = _Variables.AccountID.ToString();

            try
            {
                var _Content = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getJobTypesByUser", post);
                List<jobTypes> _Items = null;

                string content = FormatResponseContent(_Content);

                if (!string.IsNullOrWhiteSpace(content) && content.Equals("Invalid UUID"))
                {
                    _Items = new List<jobTypes>();
                }
                else
                {
                    _Items = JsonConvert.DeserializeObject<List<jobTypes>>(_Content);
                }

                foreach (jobTypes jt in _Items)
                {
                    await App.Database.SaveJobTypesAsync(jt);
                }

            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.LoadJobTypeErrorMsg, AppResources.BtnOkay);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep4StatusOne + ": 40%";
            DefaultDownloadStatusTwoLbl = AppResources.LblJobTypeLists + ": 100%";

            await LoadAccountSettings();
        }

        /// <summary>
        /// Maps the web service fields onto the short column names of accountSettings.
        /// </summary>
        private async Task LoadAccountSettings()
        {
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep5StatusOne + ": 40%";
            DefaultDownloadStatusTwoLbl = AppResources.LblAccountSettings + ": 0%";

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["uuid"]        = _Variables.UUID;
            post["userid"]      = _Variables.Userid;
            post["accountID"]   = _Variables.AccountID.ToString();

            try
            {
                var _Content = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getAccountSettings", post);
                _Content.RemoveXmlElements();
                List<wsAccountSettings> _Items = null;

                string content = FormatResponseContent(_Content);

                if (!string.IsNullOrWhiteSpace(content) && content.Equals("Invalid UUID"))
                {
                    _Items = new List<wsAccountSettings>();
                }
                else
                {
                    _Items = JsonConvert.DeserializeObject<List<wsAccountSettings>>(_Content);
                }

                foreach (wsAccountSettings ac in _Items)
                {
                    accountSettings acc = new accountSettings();
                    acc.fOne  = ac.f1;
                    acc.fTwo  = ac.f2;
                    acc.fThree = ac.f3;
                    acc.mon    = ac.miscOneName;
                    acc.mov    = ac.miscOneValue;
                    acc.mtn    = ac.miscTwoName;
                    acc.mtv    = ac.miscTwoValue;
                    acc.ujb    = ac.useJobBank;
                    acc.cgf    = ac.cgf;
                    acc.rdiv   = ac.RequireDivision;
                    acc.rl     = ac.RequireLocation;
                    acc.rsc    = ac.RequireSiteContact;
                    acc.rpt    = ac.RequirePositionTitle;
                    acc.rgc    = ac.RequireGenContractor;
                    acc.rdesc  = ac.RequireDescription;
                    acc.re     = ac.RequireEmployees;
                    acc.rc     = ac.RequireContractors;
                    acc.rcc    = ac.RequireClosingComments;
                    acc.sci    = ac.SubContractorInclude;
                    acc.dtsip  = ac.DefaultToScheduledInProgress;

                    await App.Database.SaveAccountSettingsAsync(acc);
                }
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.LoadAccountSettingMsg, AppResources.BtnOkay);
            }

            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep5StatusOne + ": 50%";
            DefaultDownloadStatusTwoLbl = AppResources.LblAccountSettings + ": 100%";

            // Continues the chain even if settings failed to load.
            await LoadSeverityRatings();
        }
    }
}
