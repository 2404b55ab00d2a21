using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyReports.Resources;
using Sri.Xamarin.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    public partial class LoginPage : ContentPage
    {
        private async System.Threading.Tasks.Task LoadCompanyIncremental(int syncTableIndex, int syncId)
        {
            // The step label shows 20%. That is a fixed stage value, not a count of records.
            DefaultDownloadStatusOneLbl = AppResources.LblDeftDownloadStep3StatusOne + ": 20%";
            DefaultDownloadStatusTwoLbl = AppResources.LblProcessingCompanies + ": 0%";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["uuid"] = _Variables.UUID;
            parameters["userid"] = _Variables.Userid;
            parameters["syskey"] = "YOUR_SYSKEY";
            parameters["syncId"] = syncId.ToString();
            var companyObj = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getcustomersInc", parameters);
            List<company> companies = null;
            companies = JsonConvert.DeserializeObject<List<company>>(companyObj.RemoveXmlElements());
            //Insert the new data to the local database

            ArrayList queries = new ArrayList();
            foreach (SafetyInspection.Models.company co in companies)
            {
                // One lookup per company decides between insert and update, so rows that already
                // exist keep their local row and only get n and u refreshed.
                if ((await App.Database.QueryCompany("SELECT * FROM company WHERE i = ?", new String[] { co.i.ToString() })).Count == 0)
                {
                    queries.Add("INSERT INTO company(i, n, u) VALUES(" + SqlNumber(co.i) + ",'" + co.n.Replace("'", "''") + "'," + SqlNumber(co.u) + ")");
                }
                else
                {
                    queries.Add("UPDATE company SET n = '" + co.n.Replace("'", "''") + "', u = " + SqlNumber(co.u) + " WHERE i = " + SqlNumber(co.i));
                }
            }
            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }
            // Moves on to the next table in the incremental sequence. This runs even when no
            // companies came back.
            await LoadIncrementalDBDownload(syncTableIndex + 1);
        }

        /// <summary>
        /// Full mode ("F") either starts a download or refuses one. Basic mode ("B") only offers
        /// the upgrade. Any other mode does nothing.
        /// </summary>
        private async void DownloadInspectionCommand (Object sender, EventArgs e)
        {
            IsBusy = true;
            
            if (_Variables.AppMode == "F")
            {
                if (_DownloadDefaultStarted == 1)
                {
                    //alert the user that it has already started downloading the database
                    await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.DownloadDefaultDBMsg, AppResources.BtnOkay);
                    
                }
                else if (_DownloadInspectionsStarted == 1)
                {
                    //alert the user that it has already started downloading the inspections
                    await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.DownloadExistingDBMsg, AppResources.BtnOkay);
                    
                }
                else
                {
                    //check if there's inspection to sync
                    if ((await App.Database.QueryJobsTable("SELECT * FROM jobs WHERE u = 'Y'", new String[0])).Count > 0)
                    {
                        //show warning
                        await _DialogService.DisplayAlert(AppResources.WarningAlertTitle, AppResources.LoadJobWarningMsg, AppResources.BtnOkay);
                        AccountBtn.BackgroundColor = Color.FromHex("#fff");
                        LoginStackLayout.IsVisible = false;
                        DownloadBtn.BackgroundColor = Color.FromHex("#fff");
                        DownloadLayout.IsVisible = false;
                        SyncBtn.BackgroundColor = Color.FromHex("#C9C9C9");
                        SyncLayout.IsVisible = true;
                        ClearInspectionsStack.IsVisible = true;
                        ClearInspectionsIsVisible = true;
                    }
                    else
                    {
                        //show warning
                        await _DialogService.DisplayAlert(AppResources.WarningAlertTitle, AppResources.ExistingInspDownloadWarningMsg, AppResources.BtnOkay);
                        // The flag is set before LoadJobs so that a second tap is caught by the
                        // check above while the download is still running.
                        _DownloadInspectionsStarted = 1;
                        _Variables.Downloading = _DownloadInspectionsStarted;
                        await this.LoadJobs();
                    }
                }
            }
            else if (_Variables.AppMode == "B")
            {
                //show warning
                if (await this.DisplayAlert(AppResources.UpgradeFullVersionTitle, AppResources.UpgradeFullVersionMsg, AppResources.BtnUpgrade, AppResources.BtnCancel))
                {
                    //navigate to upgrade page
                    var inAPPUpgradePage = new InAppUpgradePage();
                    await Navigation.PushModalAsync(inAPPUpgradePage);
                }

            }

            IsBusy = false;
        }

        private async void ClearInspectionCommand (Object sender, EventArgs e)
        {
            if (await this.DisplayAlert(AppResources.WarningAlertTitle, AppResources.ClearInspectionWarningMsg, AppResources.BtnClear, AppResources.BtnCancel))
            {
                ArrayList queries = new ArrayList();
                // Unmarks every pending inspection without deleting its data. Those jobs will no
                // longer block a download.
                queries.Add("UPDATE jobs SET u = 'N' WHERE u = 'Y'");

                if (queries.Count > 0)
                {
                    await App.Database.ExecuteTrans(queries);
                    queries = new ArrayList();
                }

                ClearInspectionsStack.IsVisible = false;
                ClearInspectionsIsVisible = false;
                await _DialogService.DisplayAlert("", AppResources.ClearInspectionSuccessMsg, AppResources.BtnOkay);
                // Refreshes the sync list so that the cleared jobs disappear from it.
                await LoadJobsToSync();
            }
        }

        private async System.Threading.Tasks.Task LoadJobs()
        {
            ExistingInspectionsDownloadStatusOneLbl = AppResources.LblLoadingJobs;
            ExistingInspectionsDownloadStatusTwoLbl = "";
            ExistingInspectionsDownloadStatusThreeLbl = "";

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["uuid"] = _Variables.UUID;
            parameters["userid"] = _Variables.Userid;
            parameters["jobtype"] = "1";
            var jobObj = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getjobs", parameters);
            String jobsStr = jobObj.RemoveXmlElements();
            List<wsJobs> jobsObj = JsonConvert.DeserializeObject<List<wsJobs>>(jobsStr);
            // The sync date is blanked until the whole download finishes. It is set again at the
            // end of the method, so an interrupted run leaves it empty.
            _Variables.DBSyncDate = "";
            //clear existing job table;
            await App.Database.DropJobsTablesAsync();
            await App.Database.DropJobsCommentsTablesAsync();
            await App.Database.DropJobCatTablesAsync();
            await App.Database.DropJobSubCatTablesAsync();
            await App.Database.DropJobPicsTablesAsync();
            ArrayList queries = new ArrayList();
            jobsArrayList = new ArrayList();
            int jobOrder = 0;
            // Jobs are written in server order. jobOrder records that position in column o,
            // starting at 0.
            foreach (wsJobs wsJob in jobsObj)
            {
                int oj = 0;

                // The original job id (oj) is only filled in for user type "f" when pe is "Y";
                // otherwise it stays 0. int.Parse throws if j is not an integer.
                if(_Variables.UserType == "f")
                {
                    if(wsJob.pe == "Y") {
                        oj = int.Parse(wsJob.j);
                    }
                }
 
                //jobs
                string newDueDate = wsJob.d;

                // Rearranges the due date from MM/dd/yyyy order to yyyy-MM-dd, e.g. "03/15/2024"
                // becomes "2024-03-15", so the dueDate column sorts as text in date order. This
                // assumes at least 10 characters in that layout; a shorter value throws
                // ArgumentOutOfRangeException. The raw value is still stored unchanged in dd.
                newDueDate = newDueDate.Substring(6, 4) + "-" + newDueDate.Substring(0, 2) + "-" + newDueDate.Substring(3, 2);
                queries.Add("INSERT INTO jobs(j, n, cn, ci, d, dv, l, t, c, s, p, g, m, r, i, u, o, pe, oj, dd, scl, sinp, siURL, sid, dueDate, sinpt, siURLt, sidt, jbjid, pgp) " +
                    "VALUES(" + SqlNumber(wsJob.j) + ",'" + wsJob.n.Replace("'","''") +"', '" + wsJob.c.Replace("'", "''") + "', " + SqlNumber(wsJob.cu) + ",'" + wsJob.desc.Replace("'", "''") + "', '" + wsJob.dv.Replace("'", "''") + "', '" + wsJob.l.Replace("'", "''") + "', '" + wsJob.t.Replace("'", "''") + "', '" + wsJob.jc.Replace("'", "''") + "', '" + wsJob.s.Replace("'", "''") + "', '" + wsJob.p.Replace("'", "''") + "', '" + wsJob.g.Replace("'", "''") + "', " + SqlNumber(wsJob.mj) + ",'" + wsJob.rt.Replace("'", "''") + "', " + SqlNumber(wsJob.m) + ", 'N'," + jobOrder.ToString() + ",'" + wsJob.pe.Replace("'", "''") + "', " + oj.ToString() + ",'" + wsJob.d.Replace("'", "''") + "', '" + wsJob.scl.Replace("'", "''") + "', '" + wsJob.sinp.Replace("'", "''") + "', '" + wsJob.siURL.Replace("'", "''") + "', '" + wsJob.sid.Replace("'", "''") + "', '"+ newDueDate.Replace("'", "''") +"', '', '', '', 0,'" + wsJob.pgp.Replace("'","''") + "')");
                jobOrder++;
                jobsArrayList.Add(wsJob.j);
                // An empty ne or nc is sent as the text "null", which SqlNumber then writes as SQL
                // null instead of an empty quoted string.
                string ne = wsJob.ne != "" ? wsJob.ne : "null";
                ne = ne == "" ? "null" : ne;
                string nc = wsJob.nc != "" ? wsJob.nc : "null";
                nc = nc == "" ? "null" : nc;

                //jobcomments
                queries.Add("INSERT INTO jobcomments(j, cc, dm, pm, cm, ne, nc, mo, mt) " +
                    "VALUES(" + SqlNumber(wsJob.j) + ",'" + wsJob.cc.Replace("'", "''") + "', '" + wsJob.dm.Replace("'", "''") + "', '" + wsJob.pm.Replace("'", "''") + "', '" + wsJob.cm.Replace("'", "''") + "', " + SqlNumber(ne) + "," + SqlNumber(nc) + ",'" + wsJob.m1.Replace("'", "''") + "', '" + wsJob.m2.Replace("'", "''") + "')");
            }
            // All job and jobcomments inserts are sent in one ExecuteTrans call, and only when at
            // least one job arrived.
            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }

            //for each job, load categories, subcategories
            int jobCounter = 0;
            // Categories and pictures are fetched one job at a time, after the jobs are saved.
            // Each job costs two more server calls, and each call saves its own batch.
            foreach (wsJobs wsJob in jobsObj)
            {
                jobCounter += 1;
                ExistingInspectionsDownloadStatusOneLbl = AppResources.LblLoadingJob + " " +  wsJob.n;
                ExistingInspectionsDownloadStatusTwoLbl = AppResources.LblLoadingJobCategories;
                ExistingInspectionsDownloadStatusThreeLbl = "";
                await LoadJobCatsAndSubCats(wsJob.j);
                ExistingInspectionsDownloadStatusTwoLbl = AppResources.LblLoadingJobPictures;
                ExistingInspectionsDownloadStatusThreeLbl = "";
                await LoadJobPictures(wsJob.j);
            }
            // The started flag is cleared only on success. If an exception occurs earlier, the
            // flag stays 1 and DownloadInspectionCommand keeps reporting that a download is in
            // progress.
            _DownloadInspectionsStarted = 0;
            _Variables.Downloading = _DownloadInspectionsStarted;
            ExistingInspectionsDownloadStatusOneLbl = AppResources.LblDownloadComplete + "!";
            ExistingInspectionsDownloadStatusTwoLbl = "";
            ExistingInspectionsDownloadStatusThreeLbl = "";
            // The sync date is stored as MM/dd/yyyy using the device's current culture.
            _Variables.DBSyncDate = DateTime.Now.ToString("MM/dd/yyyy");
        }

        private async System.Threading.Tasks.Task LoadJobCatsAndSubCats (String jobId)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["uuid"] = _Variables.UUID;
            parameters["userid"] = _Variables.Userid;
            parameters["jobid"] = jobId;
           
            var jobCatAndSubCatObj = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getjobcategoryAndSubCategories", parameters);

            List<jobcatDownload> jobCatAndSubCatObjs = null;
            jobCatAndSubCatObjs = JsonConvert.DeserializeObject<List<jobcatDownload>>(jobCatAndSubCatObj.RemoveXmlElements());

            ArrayList queries = new ArrayList();

            int categoryCounter = 1;
            foreach (jobcatDownload wJobCat in jobCatAndSubCatObjs)
            {

                //jobcat
                queries.Add("INSERT INTO jobcat(mj, c, n, r, j, jc, m, i, t) " +
                    "VALUES(" + SqlNumber(jobId) + "," + SqlNumber(wJobCat.c) + ",'" + wJobCat.n.Replace("'","''") + "', ''," + SqlNumber(wJobCat.j) + "," + SqlNumber(wJobCat.jc) + ",'" + wJobCat.m.Replace("'", "''") + "', '" + wJobCat.i.Replace("'", "''") + "', " + SqlNumber(wJobCat.t) + ")");

                // Progress uses floating-point division so the counter does not truncate to 0. For
                // example, 2 of 3 categories shows about 66.67%. The counter starts at 1, so the
                // first category already shows its share.
                ExistingInspectionsDownloadStatusTwoLbl = AppResources.LblCategory + " : " + wJobCat.n + " " + ((double) categoryCounter / jobCatAndSubCatObjs.Count * 100).ToString() + "%";

                //subcategory
                int subCategoryCounter = 0;
                foreach (wsJobsubcat wJobSubCat in wJobCat.subCats)
                {
                    // This counter starts at 0, so the label shows the share already finished
                    // before the current sub-category. For example, the first of 4 shows 0%.
                    ExistingInspectionsDownloadStatusThreeLbl = AppResources.LblSubCategory + ": " + wJobSubCat.n + " " + ((double)subCategoryCounter/wJobCat.subCats.Count * 100).ToString() + "%";
                    // A missing j or c is stored as -1. A non-empty value that is not an integer
                    // makes int.Parse throw.
                    int ipid = -1;

                    if (wJobSubCat.j != "")
                    {
                        ipid = int.Parse(wJobSubCat.j);
                    }

                    int cid = -1;
                    if (wJobSubCat.c != "")
                    {
                        cid = int.Parse(wJobSubCat.c);
                    }
                    string yb = "";
                    string nb = "";

                    // The pass/fail indicator i is turned into switch states: "P" gives yes on and
                    // no off, "F" gives the reverse, and any other value leaves both empty.
                    if (wJobSubCat.i == "P")
                    {
                        yb = "on";
                        nb = "off";
                    }

                    if (wJobSubCat.i == "F")
                    {
                        yb = "off";
                        nb = "on";
                    }

                    int monitoringCheck = 0;
                    if (wJobSubCat.ip != "")
                    {
                        monitoringCheck = int.Parse(wJobSubCat.ip);
                    }

                    // p and f are written twice, into p/f and op/of, so both column pairs start
                    // with the same values. The new row is marked u = 'N'.
                    queries.Add("INSERT INTO jobsubcat(mj,s,c,n,i,pi,j,jc,yb,nb,p,f,op,of,m,t,ic,iv,ip,scl,udfOne,udfTwo,u,ii,im) " +
                        "VALUES(" + SqlNumber(jobId) + "," + SqlNumber(wJobSubCat.s) + "," + cid.ToString() + ",'" + wJobSubCat.n.Replace("'", "''") + "','" + wJobSubCat.i.Replace("'", "''") + "','" + wJobSubCat.i.Replace("'", "''") + "'," + ipid.ToString() + "," + SqlNumber(wJobCat.c) + ",'" + yb + "','" + nb + "'," + SqlNumber(wJobSubCat.p) + "," + SqlNumber(wJobSubCat.f) + "," + SqlNumber(wJobSubCat.p) + "," + SqlNumber(wJobSubCat.f) + "," + SqlNumber(wJobSubCat.m) + "," + SqlNumber(wJobSubCat.t) + ",'" + wJobSubCat.ic.Replace("'", "''") + "','" + Convert.ToString(wJobSubCat.iv).Replace("'", "''") + "'," + monitoringCheck.ToString() + ",'" + Convert.ToString(wJobSubCat.scl).Replace("'", "''") + "','" + Convert.ToString(wJobSubCat.udfOne).Replace("'", "''") + "','" + Convert.ToString(wJobSubCat.udfTwo).Replace("'", "''") + "','N'," + SqlNumber(wJobSubCat.ii) + "," + SqlNumber(wJobSubCat.im) + ")");
                    subCategoryCounter += 1;
                }

                categoryCounter++;
            }
            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }
        }

        private async System.Threading.Tasks.Task LoadJobPictures(String jobId)
        {

            /* Load jobpic */
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["uuid"] = _Variables.UUID;
            parameters["userid"] = _Variables.Userid;
            parameters["jobid"] = jobId;
            var jobPicObj = await _RestService.PostWebServiceAsync(_Variables.GetSyncDomain() + "/loginserv.asmx/getpictures", parameters);
           
            List<jobpics> jobPicObjs = JsonConvert.DeserializeObject<List<jobpics>>(jobPicObj.RemoveXmlElements());

            ArrayList queries = new ArrayList();
            foreach (jobpics wJPic in jobPicObjs)
            {
                // The server returns a relative picture path, which is prefixed with the server
                // domain and stored as the full address.
                var cleanPictureSource = _Variables.GetServerDomain() + wJPic.p;
                var d = "";
                d = wJPic.d;
                queries.Add("INSERT INTO jobpics(r,j,u,d,p,n,f,s,ii,del) " +
                    "VALUES(" + SqlNumber(wJPic.r) + "," + SqlNumber(jobId) + "," + SqlNumber(wJPic.u) + ",'" + d.Replace("'", "''") + "', '" + cleanPictureSource.Replace("'", "''") + "', '','N'," + SqlNumber(wJPic.s) + "," + SqlNumber(wJPic.ii) + "," + 0.ToString() + ")");
            }
            if (queries.Count > 0)
            {
                await App.Database.ExecuteTrans(queries);
                queries = new ArrayList();
            }
        }

        private static string SqlNumber(object value)
        {
            // A null value and the literal text "null" in any letter case both become the SQL
            // keyword null.
            string text = value == null ? "null" : value.ToString();
            // Plain numbers, such as "12", "-3" or "4.5" in any culture, go into the SQL unquoted.
            // Thousands separators, exponents and surrounding spaces are not accepted, so those
            // values fall through and get quoted as text.
            if (decimal.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out _)
                || string.Equals(text, "null", StringComparison.OrdinalIgnoreCase))
            {
                return text;
            }
            // Anything else becomes a quoted SQL string with single quotes doubled. A non-numeric
            // id therefore turns into a text literal rather than breaking the statement.
            return "'" + text.Replace("'", "''") + "'";
        }

        private void SetElementSize()
        {
            if (!_Variables.IsEnglish())
            {
                if (_Variables.IsTablet())
                {
                    BtnDownloadDefaultDatabases.WidthRequest = 530;
                    BtnDownloadExistingInspections.WidthRequest = 530;
                    BtnSyncInspection.WidthRequest = 530;
                }
                else
                {
                    BtnDownloadDefaultDatabases.WidthRequest = 320;
                    BtnDownloadExistingInspections.WidthRequest = 320;
                    BtnSyncInspection.WidthRequest = 320;
                }
                
                if (_Variables.IsAndroid() && !_Variables.IsTablet()){
                    BtnDownloadDefaultDatabases.HeightRequest = 60;
                    BtnDownloadExistingInspections.HeightRequest = 60;
                }
            }
            if (_Variables.IsAndroid()){
                BtnDownloadDefaultDatabases.Text = AppResources.BtnDownloadDefaultDatabases.ToUpper();
            }
        }
    }
}
