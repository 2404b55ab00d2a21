/*
 * Manages the two signatures of the current job. On appearing, it marks each signature green or
 * red and loads its image: from the server when the job is online, or otherwise from a local file
 * named in the jobs table. Assigning a non-null SigOne or SigTwo outside loading triggers a
 * property-change hook. The hook uploads the image, or offline writes a JPEG file and updates the
 * jobs row; the clear commands delete a signature remotely or blank the row. The background
 * colours double as the record of which signatures exist, and CurrentSignatureSet is derived from
 * them.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using SafetyInspection.Services;
using SafetyInspection.Services.Routing;
using SafetyInspection.Services.Dialogs;
using System.Collections;
using SafetyInspection.Models;
using System.Collections.Generic;
using SafetyReports.Resources;

namespace SafetyInspection.ViewModels
{
    public class SignatureViewModel : BaseViewModel
    {
        private readonly IRestService _Service;
        private readonly IRoutingService _Routing;
        private readonly IVariables _Variables;
        private readonly IDialogService _DialogService;
        private string _InitialValue;
        /// <summary>
        /// True while OnPageAppearing fills SigOne and SigTwo, so the property-change hook ignores
        /// those assignments instead of uploading or saving them.
        /// </summary>
        private bool _IsLoading;

        private string _HeaderImg;
        /// <summary>
        /// These three flags switch the page between the main view and a single signature pad;
        /// every method that sets them leaves exactly one true.
        /// </summary>
        private bool _MainStackIsVisible = true;
        private bool _SigOneIsVisible;
        private bool _SigTwoIsVisible;
        /// <summary>
        /// "White" applies only until the page appears. From then on, "Red" means no signature and
        /// "Green" means one is stored, and the clear logic compares against "Red".
        /// </summary>
        private string _SigOneBackgroundColor = "White";
        private string _SigTwoBackgroundColor = "White";
        /// <summary>
        /// Kept across appearances; filled from the server's signature record and appended to the
        /// server domain to download the image.
        /// </summary>
        private string sigOneUrl = "";
        private string sigTwoUrl = "";

        public string HeaderImg
        {
            get { return _HeaderImg; }
            set { SetProperty(ref _HeaderImg, value); }
        }
        public bool MainStackIsVisible
        {
            get { return _MainStackIsVisible; }
            set { SetProperty(ref _MainStackIsVisible, value); }
        }
        public bool SigOneIsVisible
        {
            get { return _SigOneIsVisible; }
            set { SetProperty(ref _SigOneIsVisible, value); }
        }
        public bool SigTwoIsVisible
        {
            get { return _SigTwoIsVisible; }
            set { SetProperty(ref _SigTwoIsVisible, value); }
        }
        public string SigOneBackgroundColor
        {
            get { return _SigOneBackgroundColor; }
            set { SetProperty(ref _SigOneBackgroundColor, value); }
        }

        public Command SigOneCommand { get; }

        public string SigTwoBackgroundColor
        {
            get { return _SigTwoBackgroundColor; }
            set { SetProperty(ref _SigTwoBackgroundColor, value); }
        }

        public Command SigTwoCommand { get; }

        public Command CancelCommand { get; }

        /// <summary>
        /// Image bytes of the first signature. Outside loading, assigning a non-null value is what
        /// triggers saving it.
        /// </summary>
        private byte[] _SigOne;
        public byte[] SigOne
        {
            get { return _SigOne; }
            set { SetProperty(ref _SigOne, value); }
        }

        public Command SignatureOneClearedCommand { get; }
        public Command CancelSigOneCommand { get; }

        private byte[] _SigTwo;
        public byte[] SigTwo
        {
            get { return _SigTwo; }
            set { SetProperty(ref _SigTwo, value); }
        }

        public Command SignatureTwoClearedCommand { get; }
        public Command CancelSigTwoCommand { get; }


        /// <summary>
        /// Services passed as null are resolved from the Splat locator; the variables and dialog
        /// services always come from it.
        /// </summary>
        public SignatureViewModel(IRestService service, IRoutingService routing) : base(routing)
        {
            _Service = service ?? Splat.Locator.Current.GetService<IRestService>();
            _Routing = routing ?? Splat.Locator.Current.GetService<IRoutingService>();
            _Variables = Splat.Locator.Current.GetService<IVariables>();
            _DialogService = Splat.Locator.Current.GetService<IDialogService>();

            SigOneCommand = new Command(SigOneSelected);
            SigTwoCommand = new Command(SigTwoSelected);
            CancelCommand = new Command(async () => await CancelSig());
            SignatureOneClearedCommand = new Command(async () => await SignatureOneCleared());
            CancelSigOneCommand = new Command(CancelSigOne);

            SignatureTwoClearedCommand = new Command(async () => await SignatureTwoCleared());
            CancelSigTwoCommand = new Command(CancelSigTwo);
        }
        public SignatureViewModel() : this(null, null)
        {
        }

        /// <summary>
        /// Both signatures start red. For an online job with network, it fetches the signature
        /// record, and for each non-empty URL it turns the colour green and downloads the image.
        /// Offline, it reads the current job's row: a local path (sinp or sinpt) loads that file,
        /// while a server URL with no local path marks the signature green without an image and
        /// raises an alert.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            _IsLoading = true;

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
            MainStackIsVisible = true;
            SigOneIsVisible = false;
            SigTwoIsVisible = false;

            SigOneBackgroundColor = "Red";
            SigTwoBackgroundColor = "Red";


            List<jobsig> jobSigs = new List<jobsig>();

            try
            {
                if (_Variables.JobStat == "online")
                {

                    if (await _Variables.HasNetwork(true))
                    {
                        jobSigs = await TryToGetJobSig();

                        if (jobSigs == null)
                        {
                            _IsLoading = false;
                            return;
                        }

                        // If the record holds several entries, the URLs of the last one are kept.
                        foreach (jobsig objj in jobSigs)
                        {
                            sigOneUrl = objj.siURL;
                            sigTwoUrl = objj.siURLt;
                        }
                        if (sigOneUrl != "")
                        {
                            SigOneBackgroundColor = "Green";
                            // TryToGetByteArray returns null on failure, which leaves SigOne null
                            // here.
                            SigOne = await TryToGetByteArray(_Variables.GetServerDomain() + sigOneUrl);
                        }
                        else
                        {
                            SigOneBackgroundColor = "Red";
                        }
                        if (sigTwoUrl != "")
                        {
                            SigTwoBackgroundColor = "Green";
                            SigTwo = await TryToGetByteArray(_Variables.GetServerDomain() + sigTwoUrl);
                        }
                        else
                        {
                            SigTwoBackgroundColor = "Red";
                        }
                    }
                }
                else
                {
                    // A parameterised query on the current job id that reads only the six
                    // signature columns.
                    List<jobs> jobSigsOffline = await App.Database.QueryJobsTable("SELECT sinp, siURL, sid, sinpt, siURLt, sidt FROM jobs WHERE j = ?", _Variables.CurrentJobId);
                    foreach (jobs objj in jobSigsOffline)
                    {
                        // An empty local path with a server URL means the signature exists only on
                        // the server, so it counts as present with no image to show.
                        if (objj.sinp == "" && objj.siURL != "")
                        {
                            SigOneBackgroundColor = "Green";
                        }
                        else if (objj.sinp != "")
                        {
                            string signatureFileSource = objj.sinp;
                            // A stored path that no longer exists is rebuilt from the current
                            // folder path plus the part from the last slash on; for example,
                            // /old/dir/new_3.jpg becomes GetFolderPath() followed by /new_3.jpg. A
                            // path without any slash makes Substring throw, which ends the load
                            // through the outer catch.
                            if (!File.Exists(signatureFileSource))
                            {
                                signatureFileSource = _Variables.GetFolderPath() + signatureFileSource.Substring(signatureFileSource.LastIndexOf("/"), signatureFileSource.Length - signatureFileSource.LastIndexOf("/"));
                            }
                            SigOne = System.IO.File.ReadAllBytes(signatureFileSource);

                            SigOneBackgroundColor = "Green";
                        }


                        if (objj.sinpt == "" && objj.siURLt != "")
                        {
                            SigTwoBackgroundColor = "Green";
                        }
                        else if (objj.sinpt != "")
                        {
                            string signatureFileSource = objj.sinpt;
                            if (!File.Exists(signatureFileSource))
                            {
                                signatureFileSource = _Variables.GetFolderPath() + signatureFileSource.Substring(signatureFileSource.LastIndexOf("/"), signatureFileSource.Length - signatureFileSource.LastIndexOf("/"));
                            }

                            SigTwo = System.IO.File.ReadAllBytes(signatureFileSource);
                            SigTwoBackgroundColor = "Green";
                        }

                        // Raised for each row in which either signature is known only by its
                        // server URL.
                        if ((objj.sinp == "" && objj.siURL != "") || (objj.sinpt == "" && objj.siURLt != ""))
                        {
                            await _DialogService.DisplayAlert(AppResources.AlertTitle, AppResources.SignatureViewOffineValidateMsg, AppResources.BtnOkay);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Also reached after an exception inside the try, since the catch swallows it, so a
            // failed load does not leave the flag set.
            _IsLoading = false;
        }


        /// <summary>
        /// Runs for every property change and is async void, so setters do not wait for it. Outside
        /// loading, a new non-null SigOne or SigTwo is persisted, and the page returns to the main
        /// view even when no upload took place.
        /// </summary>
        protected override async void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (!_IsLoading)
            {
                if (propertyName == "SigOne" && SigOne != null)
                {
                    if (_Variables.JobStat == "online")
                    {
                        if (await _Variables.HasNetwork(true))
                        {
                            // "11" and "22" select which signature the service updates. A failed
                            // upload shows an alert and leaves the signature unmarked.
                            if (await TryToUpdateSig(_Variables.CurrentJobId, "11", SigOne))
                            {
                                SigOneBackgroundColor = "Green";
                                _Variables.CurrentSignatureSet = "1";
                            }
                        }
                    }
                    else
                    {
                        // Offline, the image is written to the first free name new_N.jpg in the
                        // folder. For example, with new_0 and new_1 present, the loop tests new_0,
                        // then new_1, and settles on new_2.
                        string filePath;
                        filePath = _Variables.GetFolderPath();
                        filePath = filePath + "new_0" + ".jpg";
                        // Make sure file name is unique
                        int i = 0;
                        while (System.IO.File.Exists(filePath))
                        {
                            filePath = _Variables.GetFolderPath();
                            filePath = filePath + "new_" + i.ToString() + ".jpg";
                            i++;
                        }
                        System.IO.File.WriteAllBytes(filePath, SigOne);
                        // write to database
                        ArrayList commands = new ArrayList();

                        // Both updates run as one transaction: u = 'Y' flags the row, and the
                        // local path replaces any server URL, with today's date in MM-dd-yyyy.
                        // Single quotes in the path are doubled to keep the SQL literal intact.
                        commands.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                        commands.Add("UPDATE jobs SET sinp = '" + filePath.Replace("'", "''") + "', siURL = '', sid = '" + DateTime.Now.ToString("MM-dd-yyyy") + "' WHERE j = " + _Variables.CurrentJobId.ToString());

                        if (commands.Count > 0)
                        {
                            await App.Database.ExecuteTrans(commands);
                            commands = new ArrayList();
                        }

                        SigOneBackgroundColor = "Green";
                        // Any one stored signature is enough to set CurrentSignatureSet to "1".
                        _Variables.CurrentSignatureSet = "1";
                    }

                    MainStackIsVisible = true;
                    SigOneIsVisible = false;
                    SigTwoIsVisible = false;
                }
                else if (propertyName == "SigTwo" && SigTwo != null)
                {
                    if (_Variables.JobStat == "online")
                    {
                        if (await _Variables.HasNetwork(true))
                        {
                            if (await TryToUpdateSig(_Variables.CurrentJobId, "22", SigTwo))
                            {
                                SigTwoBackgroundColor = "Green";
                                _Variables.CurrentSignatureSet = "1";
                            }
                        }
                    }
                    else
                    {
                        // Same steps as for the first signature, writing to the sinpt, siURLt and
                        // sidt columns instead.
                        string filePath;
                        filePath = _Variables.GetFolderPath();
                        filePath = filePath + "new_0" + ".jpg";
                        // Make sure file name is unique
                        int i = 0;
                        while (System.IO.File.Exists(filePath))
                        {
                            filePath = _Variables.GetFolderPath();
                            filePath = filePath + "new_" + i.ToString() + ".jpg";
                            i++;
                        }
                        System.IO.File.WriteAllBytes(filePath, SigTwo);
                        // write to database
                        ArrayList commands = new ArrayList();

                        commands.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                        commands.Add("UPDATE jobs SET sinpt = '" + filePath.Replace("'", "''") + "', siURLt = '', sidt = '" + DateTime.Now.ToString("MM-dd-yyyy") + "' WHERE j = " + _Variables.CurrentJobId.ToString());

                        if (commands.Count > 0)
                        {
                            await App.Database.ExecuteTrans(commands);
                            commands = new ArrayList();
                        }

                        SigTwoBackgroundColor = "Green";
                        _Variables.CurrentSignatureSet = "1";
                    }

                    MainStackIsVisible = true;
                    SigOneIsVisible = false;
                    SigTwoIsVisible = false;
                }
            }
        }

        /// <summary>
        /// Opens the first signature pad and hides the rest; CancelSigOne or a saved image returns
        /// to the main view.
        /// </summary>
        private void SigOneSelected()
        {
            MainStackIsVisible = false;
            SigOneIsVisible = true;
            SigTwoIsVisible = false;
        }

        private void SigTwoSelected()
        {
            MainStackIsVisible = false;
            SigOneIsVisible = false;
            SigTwoIsVisible = true;
        }

        /// <summary>
        /// Closes the page by popping the modal stack, so the page must have been pushed modally.
        /// </summary>
        private async Task CancelSig()
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();

        }

        /// <summary>
        /// Online, asks the server to delete signature "1" and marks it red unless the reply is an
        /// empty string; without network nothing changes. Offline, it blanks sinp, siURL and sid in
        /// one transaction and marks the signature red. In both cases CurrentSignatureSet drops to
        /// "0" only when the second signature is red too. SigOne keeps its bytes.
        /// </summary>
        private async Task SignatureOneCleared()
        {

            if (_Variables.JobStat == "online")
            {
                if (await _Variables.HasNetwork(true))
                {
                    string result;
                    // Delete signature in backend
                    result = await TryToDeleteSignature("1");
                    if (result != "")
                    {
                        SigOneBackgroundColor = "Red";
                        if (SigTwoBackgroundColor == "Red")
                        {
                            _Variables.CurrentSignatureSet = "0";
                        }
                    }
                }
            }
            else
            {
                ArrayList commands = new ArrayList();

                commands.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                commands.Add("UPDATE jobs SET sinp = '', siURL = '', sid = '' WHERE j = " + _Variables.CurrentJobId.ToString());

                if (commands.Count > 0)
                {
                    await App.Database.ExecuteTrans(commands);
                    commands = new ArrayList();
                }

                SigOneBackgroundColor = "Red";
                if (SigTwoBackgroundColor == "Red")
                {
                    _Variables.CurrentSignatureSet = "0";
                }
            }
        }
        private void CancelSigOne()
        {
            MainStackIsVisible = true;
            SigOneIsVisible = false;
            SigTwoIsVisible = false;
        }

        /// <summary>
        /// Mirrors the first clear, using signature "2" and the sinpt, siURLt and sidt columns;
        /// CurrentSignatureSet drops to "0" only when the first signature is red as well.
        /// </summary>
        private async Task SignatureTwoCleared()
        {

            if (_Variables.JobStat == "online")
            {
                if (await _Variables.HasNetwork(true))
                {
                    string result;
                    // Delete signature in backend
                    result = await TryToDeleteSignature("2");
                    if (result != "")
                    {
                        SigTwoBackgroundColor = "Red";
                        if (SigOneBackgroundColor == "Red")
                        {
                            _Variables.CurrentSignatureSet = "0";
                        }
                    }
                }
            }
            else
            {
                ArrayList commands = new ArrayList();

                commands.Add("UPDATE jobs SET u = 'Y' WHERE j = " + _Variables.CurrentJobId.ToString());
                commands.Add("UPDATE jobs SET sinpt = '', siURLt = '', sidt = '' WHERE j = " + _Variables.CurrentJobId.ToString());

                if (commands.Count > 0)
                {
                    await App.Database.ExecuteTrans(commands);
                    commands = new ArrayList();
                }

                SigTwoBackgroundColor = "Red";
                if (SigOneBackgroundColor == "Red")
                {
                    _Variables.CurrentSignatureSet = "0";
                }
            }
        }
        private void CancelSigTwo()
        {
            MainStackIsVisible = true;
            SigOneIsVisible = false;
            SigTwoIsVisible = false;
        }

        /// <summary>
        /// Any failure shows an alert and returns null, which makes the appearing logic stop
        /// loading.
        /// </summary>
        private async Task<List<jobsig>> TryToGetJobSig()
        {
            try
            {
                return await _Service.GetJobSigAsync();
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.JobSignatureErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }

        /// <summary>
        /// Failures give null without any alert.
        /// </summary>
        private async Task<byte[]> TryToGetByteArray(string url)
        {
            try
            {
                return await _Service.GetByteArrayAsync(url);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true once the service call completes without throwing; an exception shows an
        /// alert and gives false.
        /// </summary>
        private async Task<bool> TryToUpdateSig(string jobId, string sigNumber, byte[] sigBytes)
        {
            try
            {
                await _Service.UpdateSigAsync(jobId, sigNumber, sigBytes);
                return true;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle  , AppResources.UpdateSignatureErrorMsg, AppResources.BtnOkay);
                return false;
            }
        }

        /// <summary>
        /// Posts userid, uuid, signum and jobid as a form to deleteSignature. It returns the reply
        /// text with line breaks, double quotes and "/g" removed, so a quoted ok followed by CRLF
        /// becomes ok. Any exception shows an alert and returns null.
        /// </summary>
        private async Task<String> TryToDeleteSignature(String sigNumber)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();

                parameters["userid"] = _Variables.Userid;
                parameters["uuid"] = _Variables.UUID;
                parameters["signum"] = sigNumber;
                parameters["jobid"] = _Variables.CurrentJobId;

                var response = await _Service.PostAsync(_Variables.GetServerDomain() + "/" + "loginserv.asmx/" + "deleteSignature", new FormUrlEncodedContent(parameters));
                string result = await _Service.GetJsonString(response);
                result = result.Replace("\r\n", "").Replace("\"", "").Replace("/g", "");

                return result;
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.DeleteSignatureErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }
    }
}
