//------------------------------------------------------------------------------
// Strongly-typed access to AppResources.resx: one property for each key the module uses.
//------------------------------------------------------------------------------

namespace SafetyReports.Resources {
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal AppResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SafetyReports.Resources.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account.
        /// </summary>
        public static string Account {
            get {
                return ResourceManager.GetString("Account", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account created msg.
        /// </summary>
        public static string AccountCreatedMsg {
            get {
                return ResourceManager.GetString("AccountCreatedMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account deletion error msg.
        /// </summary>
        public static string AccountDeletionErrorMsg {
            get {
                return ResourceManager.GetString("AccountDeletionErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account deletion msg.
        /// </summary>
        public static string AccountDeletionMsg {
            get {
                return ResourceManager.GetString("AccountDeletionMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account deletion success msg.
        /// </summary>
        public static string AccountDeletionSuccessMsg {
            get {
                return ResourceManager.GetString("AccountDeletionSuccessMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account deletion title.
        /// </summary>
        public static string AccountDeletionTitle {
            get {
                return ResourceManager.GetString("AccountDeletionTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account free validate msg.
        /// </summary>
        public static string AccountFreeValidateMsg {
            get {
                return ResourceManager.GetString("AccountFreeValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account hold alert msg.
        /// </summary>
        public static string AccountHoldAlertMsg {
            get {
                return ResourceManager.GetString("AccountHoldAlertMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account hold alert title.
        /// </summary>
        public static string AccountHoldAlertTitle {
            get {
                return ResourceManager.GetString("AccountHoldAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add instance.
        /// </summary>
        public static string AddInstance {
            get {
                return ResourceManager.GetString("AddInstance", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add job perpetual error msg.
        /// </summary>
        public static string AddJobPerpetualErrorMsg {
            get {
                return ResourceManager.GetString("AddJobPerpetualErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alert title.
        /// </summary>
        public static string AlertTitle {
            get {
                return ResourceManager.GetString("AlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App mode setting error msg.
        /// </summary>
        public static string AppModeSettingErrorMsg {
            get {
                return ResourceManager.GetString("AppModeSettingErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App mode setting warning msg.
        /// </summary>
        public static string AppModeSettingWarningMsg {
            get {
                return ResourceManager.GetString("AppModeSettingWarningMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App mode stats error msg.
        /// </summary>
        public static string AppModeStatsErrorMsg {
            get {
                return ResourceManager.GetString("AppModeStatsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to App name.
        /// </summary>
        public static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auto crop photos.
        /// </summary>
        public static string AutoCropPhotos {
            get {
                return ResourceManager.GetString("AutoCropPhotos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bottom menu config.
        /// </summary>
        public static string BottomMenuConfig {
            get {
                return ResourceManager.GetString("BottomMenuConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bottom menu home.
        /// </summary>
        public static string BottomMenuHome {
            get {
                return ResourceManager.GetString("BottomMenuHome", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bottom menu inspect.
        /// </summary>
        public static string BottomMenuInspect {
            get {
                return ResourceManager.GetString("BottomMenuInspect", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bottom menu photo.
        /// </summary>
        public static string BottomMenuPhoto {
            get {
                return ResourceManager.GetString("BottomMenuPhoto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bottom menu submit.
        /// </summary>
        public static string BottomMenuSubmit {
            get {
                return ResourceManager.GetString("BottomMenuSubmit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn add responsible parties.
        /// </summary>
        public static string BtnAddResponsibleParties {
            get {
                return ResourceManager.GetString("BtnAddResponsibleParties", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn cancel.
        /// </summary>
        public static string BtnCancel {
            get {
                return ResourceManager.GetString("BtnCancel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn cancel quest.
        /// </summary>
        public static string BtnCancelQuest {
            get {
                return ResourceManager.GetString("BtnCancelQuest", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn clear.
        /// </summary>
        public static string BtnClear {
            get {
                return ResourceManager.GetString("BtnClear", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn close.
        /// </summary>
        public static string BtnClose {
            get {
                return ResourceManager.GetString("BtnClose", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn continue.
        /// </summary>
        public static string BtnContinue {
            get {
                return ResourceManager.GetString("BtnContinue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn delete.
        /// </summary>
        public static string BtnDelete {
            get {
                return ResourceManager.GetString("BtnDelete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn delete photo.
        /// </summary>
        public static string BtnDeletePhoto {
            get {
                return ResourceManager.GetString("BtnDeletePhoto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn download.
        /// </summary>
        public static string BtnDownload {
            get {
                return ResourceManager.GetString("BtnDownload", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn download default databases.
        /// </summary>
        public static string BtnDownloadDefaultDatabases {
            get {
                return ResourceManager.GetString("BtnDownloadDefaultDatabases", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn edit.
        /// </summary>
        public static string BtnEdit {
            get {
                return ResourceManager.GetString("BtnEdit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn get started.
        /// </summary>
        public static string BtnGetStarted {
            get {
                return ResourceManager.GetString("BtnGetStarted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn go login.
        /// </summary>
        public static string BtnGoLogin {
            get {
                return ResourceManager.GetString("BtnGoLogin", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn go offline.
        /// </summary>
        public static string BtnGoOffline {
            get {
                return ResourceManager.GetString("BtnGoOffline", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn im employee employee.
        /// </summary>
        public static string BtnImEmployeeEmployee {
            get {
                return ResourceManager.GetString("BtnImEmployeeEmployee", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn im owner admin.
        /// </summary>
        public static string BtnImOwnerAdmin {
            get {
                return ResourceManager.GetString("BtnImOwnerAdmin", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn inspector signature.
        /// </summary>
        public static string BtnInspectorSignature {
            get {
                return ResourceManager.GetString("BtnInspectorSignature", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn login on home.
        /// </summary>
        public static string BtnLoginOnHome {
            get {
                return ResourceManager.GetString("BtnLoginOnHome", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn modify date.
        /// </summary>
        public static string BtnModifyDate {
            get {
                return ResourceManager.GetString("BtnModifyDate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn no.
        /// </summary>
        public static string BtnNo {
            get {
                return ResourceManager.GetString("BtnNo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn offline.
        /// </summary>
        public static string BtnOffline {
            get {
                return ResourceManager.GetString("BtnOffline", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn okay.
        /// </summary>
        public static string BtnOkay {
            get {
                return ResourceManager.GetString("BtnOkay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn online.
        /// </summary>
        public static string BtnOnline {
            get {
                return ResourceManager.GetString("BtnOnline", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn preview report.
        /// </summary>
        public static string BtnPreviewReport {
            get {
                return ResourceManager.GetString("BtnPreviewReport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn r ps selected.
        /// </summary>
        public static string BtnRPsSelected {
            get {
                return ResourceManager.GetString("BtnRPsSelected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn register.
        /// </summary>
        public static string BtnRegister {
            get {
                return ResourceManager.GetString("BtnRegister", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn remove.
        /// </summary>
        public static string BtnRemove {
            get {
                return ResourceManager.GetString("BtnRemove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn remove all.
        /// </summary>
        public static string BtnRemoveAll {
            get {
                return ResourceManager.GetString("BtnRemoveAll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn save photo.
        /// </summary>
        public static string BtnSavePhoto {
            get {
                return ResourceManager.GetString("BtnSavePhoto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn select all.
        /// </summary>
        public static string BtnSelectAll {
            get {
                return ResourceManager.GetString("BtnSelectAll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn send report.
        /// </summary>
        public static string BtnSendReport {
            get {
                return ResourceManager.GetString("BtnSendReport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn site contact signature.
        /// </summary>
        public static string BtnSiteContactSignature {
            get {
                return ResourceManager.GetString("BtnSiteContactSignature", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn start new.
        /// </summary>
        public static string BtnStartNew {
            get {
                return ResourceManager.GetString("BtnStartNew", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn start new observation.
        /// </summary>
        public static string BtnStartNewObservation {
            get {
                return ResourceManager.GetString("BtnStartNewObservation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn submit.
        /// </summary>
        public static string BtnSubmit {
            get {
                return ResourceManager.GetString("BtnSubmit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn update.
        /// </summary>
        public static string BtnUpdate {
            get {
                return ResourceManager.GetString("BtnUpdate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Btn upgrade.
        /// </summary>
        public static string BtnUpgrade {
            get {
                return ResourceManager.GetString("BtnUpgrade", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Byte array error msg.
        /// </summary>
        public static string ByteArrayErrorMsg {
            get {
                return ResourceManager.GetString("ByteArrayErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Byte array photo error msg.
        /// </summary>
        public static string ByteArrayPhotoErrorMsg {
            get {
                return ResourceManager.GetString("ByteArrayPhotoErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Call sales.
        /// </summary>
        public static string CallSales {
            get {
                return ResourceManager.GetString("CallSales", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel inspection msg.
        /// </summary>
        public static string CancelInspectionMsg {
            get {
                return ResourceManager.GetString("CancelInspectionMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Categories error msg.
        /// </summary>
        public static string CategoriesErrorMsg {
            get {
                return ResourceManager.GetString("CategoriesErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Checklist required msg.
        /// </summary>
        public static string ChecklistRequiredMsg {
            get {
                return ResourceManager.GetString("ChecklistRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Checklist validate msg.
        /// </summary>
        public static string ChecklistValidateMsg {
            get {
                return ResourceManager.GetString("ChecklistValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear inspection success msg.
        /// </summary>
        public static string ClearInspectionSuccessMsg {
            get {
                return ResourceManager.GetString("ClearInspectionSuccessMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear inspection warning msg.
        /// </summary>
        public static string ClearInspectionWarningMsg {
            get {
                return ResourceManager.GetString("ClearInspectionWarningMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear unsynced inspections.
        /// </summary>
        public static string ClearUnsyncedInspections {
            get {
                return ResourceManager.GetString("ClearUnsyncedInspections", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client side validation error msg.
        /// </summary>
        public static string ClientSideValidationErrorMsg {
            get {
                return ResourceManager.GetString("ClientSideValidationErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Closing comments required msg.
        /// </summary>
        public static string ClosingCommentsRequiredMsg {
            get {
                return ResourceManager.GetString("ClosingCommentsRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Company required msg.
        /// </summary>
        public static string CompanyRequiredMsg {
            get {
                return ResourceManager.GetString("CompanyRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Company validate msg.
        /// </summary>
        public static string CompanyValidateMsg {
            get {
                return ResourceManager.GetString("CompanyValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm cancel msg.
        /// </summary>
        public static string ConfirmCancelMsg {
            get {
                return ResourceManager.GetString("ConfirmCancelMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm cancel title.
        /// </summary>
        public static string ConfirmCancelTitle {
            get {
                return ResourceManager.GetString("ConfirmCancelTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm email msg.
        /// </summary>
        public static string ConfirmEmailMsg {
            get {
                return ResourceManager.GetString("ConfirmEmailMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm email title.
        /// </summary>
        public static string ConfirmEmailTitle {
            get {
                return ResourceManager.GetString("ConfirmEmailTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm inspection date title.
        /// </summary>
        public static string ConfirmInspectionDateTitle {
            get {
                return ResourceManager.GetString("ConfirmInspectionDateTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contacts access permisions msg.
        /// </summary>
        public static string ContactsAccessPermisionsMsg {
            get {
                return ResourceManager.GetString("ContactsAccessPermisionsMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contractor required msg.
        /// </summary>
        public static string ContractorRequiredMsg {
            get {
                return ResourceManager.GetString("ContractorRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contractors on site error msg.
        /// </summary>
        public static string ContractorsOnSiteErrorMsg {
            get {
                return ResourceManager.GetString("ContractorsOnSiteErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ddl constr manager.
        /// </summary>
        public static string DdlConstrManager {
            get {
                return ResourceManager.GetString("DdlConstrManager", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ddl contributing factor optional.
        /// </summary>
        public static string DdlContributingFactorOptional {
            get {
                return ResourceManager.GetString("DdlContributingFactorOptional", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ddl dept manager.
        /// </summary>
        public static string DdlDeptManager {
            get {
                return ResourceManager.GetString("DdlDeptManager", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ddl desired lists.
        /// </summary>
        public static string DdlDesiredLists {
            get {
                return ResourceManager.GetString("DdlDesiredLists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ddl hear about us.
        /// </summary>
        public static string DdlHearAboutUs {
            get {
                return ResourceManager.GetString("DdlHearAboutUs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ddl item none.
        /// </summary>
        public static string DdlItemNone {
            get {
                return ResourceManager.GetString("DdlItemNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ddl project manager.
        /// </summary>
        public static string DdlProjectManager {
            get {
                return ResourceManager.GetString("DdlProjectManager", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ddl severity rating optional.
        /// </summary>
        public static string DdlSeverityRatingOptional {
            get {
                return ResourceManager.GetString("DdlSeverityRatingOptional", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ddl state.
        /// </summary>
        public static string DdlState {
            get {
                return ResourceManager.GetString("DdlState", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default database section msg.
        /// </summary>
        public static string DefaultDatabaseSectionMsg {
            get {
                return ResourceManager.GetString("DefaultDatabaseSectionMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete inps confirmation msg.
        /// </summary>
        public static string DeleteInpsConfirmationMsg {
            get {
                return ResourceManager.GetString("DeleteInpsConfirmationMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete inps confirmation title.
        /// </summary>
        public static string DeleteInpsConfirmationTitle {
            get {
                return ResourceManager.GetString("DeleteInpsConfirmationTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete job error msg.
        /// </summary>
        public static string DeleteJobErrorMsg {
            get {
                return ResourceManager.GetString("DeleteJobErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete obs error msg.
        /// </summary>
        public static string DeleteObsErrorMsg {
            get {
                return ResourceManager.GetString("DeleteObsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete observation confirm msg.
        /// </summary>
        public static string DeleteObservationConfirmMsg {
            get {
                return ResourceManager.GetString("DeleteObservationConfirmMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete photo confirm msg.
        /// </summary>
        public static string DeletePhotoConfirmMsg {
            get {
                return ResourceManager.GetString("DeletePhotoConfirmMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete photo confirm title.
        /// </summary>
        public static string DeletePhotoConfirmTitle {
            get {
                return ResourceManager.GetString("DeletePhotoConfirmTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete picture error msg.
        /// </summary>
        public static string DeletePictureErrorMsg {
            get {
                return ResourceManager.GetString("DeletePictureErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete signature error msg.
        /// </summary>
        public static string DeleteSignatureErrorMsg {
            get {
                return ResourceManager.GetString("DeleteSignatureErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description required msg.
        /// </summary>
        public static string DescriptionRequiredMsg {
            get {
                return ResourceManager.GetString("DescriptionRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Division required msg.
        /// </summary>
        public static string DivisionRequiredMsg {
            get {
                return ResourceManager.GetString("DivisionRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download default alert msg.
        /// </summary>
        public static string DownloadDefaultAlertMsg {
            get {
                return ResourceManager.GetString("DownloadDefaultAlertMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download default alert title.
        /// </summary>
        public static string DownloadDefaultAlertTitle {
            get {
                return ResourceManager.GetString("DownloadDefaultAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download default DB msg.
        /// </summary>
        public static string DownloadDefaultDBMsg {
            get {
                return ResourceManager.GetString("DownloadDefaultDBMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download default error msg.
        /// </summary>
        public static string DownloadDefaultErrorMsg {
            get {
                return ResourceManager.GetString("DownloadDefaultErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download default initiated msg.
        /// </summary>
        public static string DownloadDefaultInitiatedMsg {
            get {
                return ResourceManager.GetString("DownloadDefaultInitiatedMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download default started msg.
        /// </summary>
        public static string DownloadDefaultStartedMsg {
            get {
                return ResourceManager.GetString("DownloadDefaultStartedMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download existing DB msg.
        /// </summary>
        public static string DownloadExistingDBMsg {
            get {
                return ResourceManager.GetString("DownloadExistingDBMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download existing inspections.
        /// </summary>
        public static string DownloadExistingInspections {
            get {
                return ResourceManager.GetString("DownloadExistingInspections", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download existing inspections msg.
        /// </summary>
        public static string DownloadExistingInspectionsMsg {
            get {
                return ResourceManager.GetString("DownloadExistingInspectionsMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download inspections started msg.
        /// </summary>
        public static string DownloadInspectionsStartedMsg {
            get {
                return ResourceManager.GetString("DownloadInspectionsStartedMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download tab validate msg.
        /// </summary>
        public static string DownloadTabValidateMsg {
            get {
                return ResourceManager.GetString("DownloadTabValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email donot match msg.
        /// </summary>
        public static string EmailDonotMatchMsg {
            get {
                return ResourceManager.GetString("EmailDonotMatchMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email donot match title.
        /// </summary>
        public static string EmailDonotMatchTitle {
            get {
                return ResourceManager.GetString("EmailDonotMatchTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email report error msg.
        /// </summary>
        public static string EmailReportErrorMsg {
            get {
                return ResourceManager.GetString("EmailReportErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email sales.
        /// </summary>
        public static string EmailSales {
            get {
                return ResourceManager.GetString("EmailSales", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Employees on site error msg.
        /// </summary>
        public static string EmployeesOnSiteErrorMsg {
            get {
                return ResourceManager.GetString("EmployeesOnSiteErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to English.
        /// </summary>
        public static string English {
            get {
                return ResourceManager.GetString("English", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error alert title.
        /// </summary>
        public static string ErrorAlertTitle {
            get {
                return ResourceManager.GetString("ErrorAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error getting location msg.
        /// </summary>
        public static string ErrorGettingLocationMsg {
            get {
                return ResourceManager.GetString("ErrorGettingLocationMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error occurred msg.
        /// </summary>
        public static string ErrorOccurredMsg {
            get {
                return ResourceManager.GetString("ErrorOccurredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Existing insp download warning msg.
        /// </summary>
        public static string ExistingInspDownloadWarningMsg {
            get {
                return ResourceManager.GetString("ExistingInspDownloadWarningMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expired account alert msg.
        /// </summary>
        public static string ExpiredAccountAlertMsg {
            get {
                return ResourceManager.GetString("ExpiredAccountAlertMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expired account alert title.
        /// </summary>
        public static string ExpiredAccountAlertTitle {
            get {
                return ResourceManager.GetString("ExpiredAccountAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expired alert msg.
        /// </summary>
        public static string ExpiredAlertMsg {
            get {
                return ResourceManager.GetString("ExpiredAlertMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Full incremental download msg.
        /// </summary>
        public static string FullIncrementalDownloadMsg {
            get {
                return ResourceManager.GetString("FullIncrementalDownloadMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Full product access msg.
        /// </summary>
        public static string FullProductAccessMsg {
            get {
                return ResourceManager.GetString("FullProductAccessMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hear about us msg.
        /// </summary>
        public static string HearAboutUsMsg {
            get {
                return ResourceManager.GetString("HearAboutUsMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hear about us title.
        /// </summary>
        public static string HearAboutUsTitle {
            get {
                return ResourceManager.GetString("HearAboutUsTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to High priority.
        /// </summary>
        public static string HighPriority {
            get {
                return ResourceManager.GetString("HighPriority", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hlnk reset password.
        /// </summary>
        public static string HlnkResetPassword {
            get {
                return ResourceManager.GetString("HlnkResetPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Immediately corrected.
        /// </summary>
        public static string ImmediatelyCorrected {
            get {
                return ResourceManager.GetString("ImmediatelyCorrected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Important.
        /// </summary>
        public static string Important {
            get {
                return ResourceManager.GetString("Important", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Include cover letter.
        /// </summary>
        public static string IncludeCoverLetter {
            get {
                return ResourceManager.GetString("IncludeCoverLetter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Include recommendations.
        /// </summary>
        public static string IncludeRecommendations {
            get {
                return ResourceManager.GetString("IncludeRecommendations", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Input mode required msg.
        /// </summary>
        public static string InputModeRequiredMsg {
            get {
                return ResourceManager.GetString("InputModeRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insp change remove photo msg.
        /// </summary>
        public static string InspChangeRemovePhotoMsg {
            get {
                return ResourceManager.GetString("InspChangeRemovePhotoMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insp select validate msg.
        /// </summary>
        public static string InspSelectValidateMsg {
            get {
                return ResourceManager.GetString("InspSelectValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insp type hoc required msg.
        /// </summary>
        public static string InspTypeHocRequiredMsg {
            get {
                return ResourceManager.GetString("InspTypeHocRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insp type not hoc required msg.
        /// </summary>
        public static string InspTypeNotHocRequiredMsg {
            get {
                return ResourceManager.GetString("InspTypeNotHocRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inspection alert title.
        /// </summary>
        public static string InspectionAlertTitle {
            get {
                return ResourceManager.GetString("InspectionAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inspection created msg.
        /// </summary>
        public static string InspectionCreatedMsg {
            get {
                return ResourceManager.GetString("InspectionCreatedMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inspection date validation msg 1.
        /// </summary>
        public static string InspectionDateValidationMsg1 {
            get {
                return ResourceManager.GetString("InspectionDateValidationMsg1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inspection date validation msg 2.
        /// </summary>
        public static string InspectionDateValidationMsg2 {
            get {
                return ResourceManager.GetString("InspectionDateValidationMsg2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inspection downloading alert msg.
        /// </summary>
        public static string InspectionDownloadingAlertMsg {
            get {
                return ResourceManager.GetString("InspectionDownloadingAlertMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inspection name required msg.
        /// </summary>
        public static string InspectionNameRequiredMsg {
            get {
                return ResourceManager.GetString("InspectionNameRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inspection type required msg.
        /// </summary>
        public static string InspectionTypeRequiredMsg {
            get {
                return ResourceManager.GetString("InspectionTypeRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inspection updated success msg.
        /// </summary>
        public static string InspectionUpdatedSuccessMsg {
            get {
                return ResourceManager.GetString("InspectionUpdatedSuccessMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inspections.
        /// </summary>
        public static string Inspections {
            get {
                return ResourceManager.GetString("Inspections", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid account alert msg.
        /// </summary>
        public static string InvalidAccountAlertMsg {
            get {
                return ResourceManager.GetString("InvalidAccountAlertMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid account alert title.
        /// </summary>
        public static string InvalidAccountAlertTitle {
            get {
                return ResourceManager.GetString("InvalidAccountAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid confirm email msg.
        /// </summary>
        public static string InvalidConfirmEmailMsg {
            get {
                return ResourceManager.GetString("InvalidConfirmEmailMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid confirm email title.
        /// </summary>
        public static string InvalidConfirmEmailTitle {
            get {
                return ResourceManager.GetString("InvalidConfirmEmailTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid email msg.
        /// </summary>
        public static string InvalidEmailMsg {
            get {
                return ResourceManager.GetString("InvalidEmailMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid email title.
        /// </summary>
        public static string InvalidEmailTitle {
            get {
                return ResourceManager.GetString("InvalidEmailTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Is required.
        /// </summary>
        public static string IsRequired {
            get {
                return ResourceManager.GetString("IsRequired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Job bank groups error msg.
        /// </summary>
        public static string JobBankGroupsErrorMsg {
            get {
                return ResourceManager.GetString("JobBankGroupsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Job bank jobs error msg.
        /// </summary>
        public static string JobBankJobsErrorMsg {
            get {
                return ResourceManager.GetString("JobBankJobsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Job error msg.
        /// </summary>
        public static string JobErrorMsg {
            get {
                return ResourceManager.GetString("JobErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Job report error msg.
        /// </summary>
        public static string JobReportErrorMsg {
            get {
                return ResourceManager.GetString("JobReportErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Job signature error msg.
        /// </summary>
        public static string JobSignatureErrorMsg {
            get {
                return ResourceManager.GetString("JobSignatureErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Job summary error msg.
        /// </summary>
        public static string JobSummaryErrorMsg {
            get {
                return ResourceManager.GetString("JobSummaryErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Job summary photo view error msg.
        /// </summary>
        public static string JobSummaryPhotoViewErrorMsg {
            get {
                return ResourceManager.GetString("JobSummaryPhotoViewErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Jobs error msg.
        /// </summary>
        public static string JobsErrorMsg {
            get {
                return ResourceManager.GetString("JobsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Jobs for repeat error msg.
        /// </summary>
        public static string JobsForRepeatErrorMsg {
            get {
                return ResourceManager.GetString("JobsForRepeatErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Language.
        /// </summary>
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl account settings.
        /// </summary>
        public static string LblAccountSettings {
            get {
                return ResourceManager.GetString("LblAccountSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl app mode free.
        /// </summary>
        public static string LblAppModeFree {
            get {
                return ResourceManager.GetString("LblAppModeFree", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl app mode full.
        /// </summary>
        public static string LblAppModeFull {
            get {
                return ResourceManager.GetString("LblAppModeFull", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl assigned.
        /// </summary>
        public static string LblAssigned {
            get {
                return ResourceManager.GetString("LblAssigned", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl category.
        /// </summary>
        public static string LblCategory {
            get {
                return ResourceManager.GetString("LblCategory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl category comments.
        /// </summary>
        public static string LblCategoryComments {
            get {
                return ResourceManager.GetString("LblCategoryComments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl cats subs.
        /// </summary>
        public static string LblCatsSubs {
            get {
                return ResourceManager.GetString("LblCatsSubs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl company.
        /// </summary>
        public static string LblCompany {
            get {
                return ResourceManager.GetString("LblCompany", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl company lists.
        /// </summary>
        public static string LblCompanyLists {
            get {
                return ResourceManager.GetString("LblCompanyLists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl contractor.
        /// </summary>
        public static string LblContractor {
            get {
                return ResourceManager.GetString("LblContractor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl contributing factors.
        /// </summary>
        public static string LblContributingFactors {
            get {
                return ResourceManager.GetString("LblContributingFactors", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl default download status one.
        /// </summary>
        public static string LblDefaultDownloadStatusOne {
            get {
                return ResourceManager.GetString("LblDefaultDownloadStatusOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl default download status two.
        /// </summary>
        public static string LblDefaultDownloadStatusTwo {
            get {
                return ResourceManager.GetString("LblDefaultDownloadStatusTwo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl deft download step 10 status one.
        /// </summary>
        public static string LblDeftDownloadStep10StatusOne {
            get {
                return ResourceManager.GetString("LblDeftDownloadStep10StatusOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl deft download step 1 status one.
        /// </summary>
        public static string LblDeftDownloadStep1StatusOne {
            get {
                return ResourceManager.GetString("LblDeftDownloadStep1StatusOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl deft download step 2 status one.
        /// </summary>
        public static string LblDeftDownloadStep2StatusOne {
            get {
                return ResourceManager.GetString("LblDeftDownloadStep2StatusOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl deft download step 3 status one.
        /// </summary>
        public static string LblDeftDownloadStep3StatusOne {
            get {
                return ResourceManager.GetString("LblDeftDownloadStep3StatusOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl deft download step 4 status one.
        /// </summary>
        public static string LblDeftDownloadStep4StatusOne {
            get {
                return ResourceManager.GetString("LblDeftDownloadStep4StatusOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl deft download step 5 status one.
        /// </summary>
        public static string LblDeftDownloadStep5StatusOne {
            get {
                return ResourceManager.GetString("LblDeftDownloadStep5StatusOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl deft download step 6 status one.
        /// </summary>
        public static string LblDeftDownloadStep6StatusOne {
            get {
                return ResourceManager.GetString("LblDeftDownloadStep6StatusOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl deft download step 7 status one.
        /// </summary>
        public static string LblDeftDownloadStep7StatusOne {
            get {
                return ResourceManager.GetString("LblDeftDownloadStep7StatusOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl deft download step 8 status one.
        /// </summary>
        public static string LblDeftDownloadStep8StatusOne {
            get {
                return ResourceManager.GetString("LblDeftDownloadStep8StatusOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl deft download step 9 status one.
        /// </summary>
        public static string LblDeftDownloadStep9StatusOne {
            get {
                return ResourceManager.GetString("LblDeftDownloadStep9StatusOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl desc.
        /// </summary>
        public static string LblDesc {
            get {
                return ResourceManager.GetString("LblDesc", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl description scope work.
        /// </summary>
        public static string LblDescriptionScopeWork {
            get {
                return ResourceManager.GetString("LblDescriptionScopeWork", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl division.
        /// </summary>
        public static string LblDivision {
            get {
                return ResourceManager.GetString("LblDivision", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl do not distribute info.
        /// </summary>
        public static string LblDoNotDistributeInfo {
            get {
                return ResourceManager.GetString("LblDoNotDistributeInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl download complete.
        /// </summary>
        public static string LblDownloadComplete {
            get {
                return ResourceManager.GetString("LblDownloadComplete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl downloaded.
        /// </summary>
        public static string LblDownloaded {
            get {
                return ResourceManager.GetString("LblDownloaded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl edit photo.
        /// </summary>
        public static string LblEditPhoto {
            get {
                return ResourceManager.GetString("LblEditPhoto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl email address.
        /// </summary>
        public static string LblEmailAddress {
            get {
                return ResourceManager.GetString("LblEmailAddress", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl email credentials.
        /// </summary>
        public static string LblEmailCredentials {
            get {
                return ResourceManager.GetString("LblEmailCredentials", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email Support.
        /// </summary>
        public static string LblEmailSupport {
            get {
                return ResourceManager.GetString("LblEmailSupport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl employee account.
        /// </summary>
        public static string LblEmployeeAccount {
            get {
                return ResourceManager.GetString("LblEmployeeAccount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl fair.
        /// </summary>
        public static string LblFair {
            get {
                return ResourceManager.GetString("LblFair", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl feels like.
        /// </summary>
        public static string LblFeelsLike {
            get {
                return ResourceManager.GetString("LblFeelsLike", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl forgot username.
        /// </summary>
        public static string LblForgotUsername {
            get {
                return ResourceManager.GetString("LblForgotUsername", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl getting detail data.
        /// </summary>
        public static string LblGettingDetailData {
            get {
                return ResourceManager.GetString("LblGettingDetailData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl getting job comments.
        /// </summary>
        public static string LblGettingJobComments {
            get {
                return ResourceManager.GetString("LblGettingJobComments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl getting job pictures.
        /// </summary>
        public static string LblGettingJobPictures {
            get {
                return ResourceManager.GetString("LblGettingJobPictures", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl getting job r ps.
        /// </summary>
        public static string LblGettingJobRPs {
            get {
                return ResourceManager.GetString("LblGettingJobRPs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl getting job signatures.
        /// </summary>
        public static string LblGettingJobSignatures {
            get {
                return ResourceManager.GetString("LblGettingJobSignatures", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl getting job sub cats.
        /// </summary>
        public static string LblGettingJobSubCats {
            get {
                return ResourceManager.GetString("LblGettingJobSubCats", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl good.
        /// </summary>
        public static string LblGood {
            get {
                return ResourceManager.GetString("LblGood", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl got job detail.
        /// </summary>
        public static string LblGotJobDetail {
            get {
                return ResourceManager.GetString("LblGotJobDetail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl gust.
        /// </summary>
        public static string LblGust {
            get {
                return ResourceManager.GetString("LblGust", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl humidity.
        /// </summary>
        public static string LblHumidity {
            get {
                return ResourceManager.GetString("LblHumidity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In Progress.
        /// </summary>
        public static string LblInProgress {
            get {
                return ResourceManager.GetString("LblInProgress", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl insp date.
        /// </summary>
        public static string LblInspDate {
            get {
                return ResourceManager.GetString("LblInspDate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl inspectedby.
        /// </summary>
        public static string LblInspectedby {
            get {
                return ResourceManager.GetString("LblInspectedby", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl inspection item.
        /// </summary>
        public static string LblInspectionItem {
            get {
                return ResourceManager.GetString("LblInspectionItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl inspection list.
        /// </summary>
        public static string LblInspectionList {
            get {
                return ResourceManager.GetString("LblInspectionList", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl inspection lists.
        /// </summary>
        public static string LblInspectionLists {
            get {
                return ResourceManager.GetString("LblInspectionLists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl inspection name.
        /// </summary>
        public static string LblInspectionName {
            get {
                return ResourceManager.GetString("LblInspectionName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl job ban groups.
        /// </summary>
        public static string LblJobBanGroups {
            get {
                return ResourceManager.GetString("LblJobBanGroups", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl job ban jobs groups.
        /// </summary>
        public static string LblJobBanJobsGroups {
            get {
                return ResourceManager.GetString("LblJobBanJobsGroups", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl job bank jobs.
        /// </summary>
        public static string LblJobBankJobs {
            get {
                return ResourceManager.GetString("LblJobBankJobs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl job type lists.
        /// </summary>
        public static string LblJobTypeLists {
            get {
                return ResourceManager.GetString("LblJobTypeLists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl loading job.
        /// </summary>
        public static string LblLoadingJob {
            get {
                return ResourceManager.GetString("LblLoadingJob", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl loading job categories.
        /// </summary>
        public static string LblLoadingJobCategories {
            get {
                return ResourceManager.GetString("LblLoadingJobCategories", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl loading job pics.
        /// </summary>
        public static string LblLoadingJobPics {
            get {
                return ResourceManager.GetString("LblLoadingJobPics", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl loading job pictures.
        /// </summary>
        public static string LblLoadingJobPictures {
            get {
                return ResourceManager.GetString("LblLoadingJobPictures", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl loading jobs.
        /// </summary>
        public static string LblLoadingJobs {
            get {
                return ResourceManager.GetString("LblLoadingJobs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl location descr.
        /// </summary>
        public static string LblLocationDescr {
            get {
                return ResourceManager.GetString("LblLocationDescr", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl location description.
        /// </summary>
        public static string LblLocationDescription {
            get {
                return ResourceManager.GetString("LblLocationDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logged In As.
        /// </summary>
        public static string LblLoggedInAs {
            get {
                return ResourceManager.GetString("LblLoggedInAs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl login assistance support.
        /// </summary>
        public static string LblLoginAssistanceSupport {
            get {
                return ResourceManager.GetString("LblLoginAssistanceSupport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to N/A.
        /// </summary>
        public static string LblNA {
            get {
                return ResourceManager.GetString("LblNA", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string LblNo {
            get {
                return ResourceManager.GetString("LblNo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl note previously registered.
        /// </summary>
        public static string LblNotePreviouslyRegistered {
            get {
                return ResourceManager.GetString("LblNotePreviouslyRegistered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl observations.
        /// </summary>
        public static string LblObservations {
            get {
                return ResourceManager.GetString("LblObservations", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to of.
        /// </summary>
        public static string LblOf {
            get {
                return ResourceManager.GetString("LblOf", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl optional.
        /// </summary>
        public static string LblOptional {
            get {
                return ResourceManager.GetString("LblOptional", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl phone number.
        /// </summary>
        public static string LblPhoneNumber {
            get {
                return ResourceManager.GetString("LblPhoneNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Photos.
        /// </summary>
        public static string LblPhotos {
            get {
                return ResourceManager.GetString("LblPhotos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl plan grid admin.
        /// </summary>
        public static string LblPlanGridAdmin {
            get {
                return ResourceManager.GetString("LblPlanGridAdmin", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl poor.
        /// </summary>
        public static string LblPoor {
            get {
                return ResourceManager.GetString("LblPoor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl position title.
        /// </summary>
        public static string LblPositionTitle {
            get {
                return ResourceManager.GetString("LblPositionTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl processing changes.
        /// </summary>
        public static string LblProcessingChanges {
            get {
                return ResourceManager.GetString("LblProcessingChanges", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl processing companies.
        /// </summary>
        public static string LblProcessingCompanies {
            get {
                return ResourceManager.GetString("LblProcessingCompanies", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl procore admin.
        /// </summary>
        public static string LblProcoreAdmin {
            get {
                return ResourceManager.GetString("LblProcoreAdmin", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl responsible parties.
        /// </summary>
        public static string LblResponsibleParties {
            get {
                return ResourceManager.GetString("LblResponsibleParties", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl responsible parties excludes.
        /// </summary>
        public static string LblResponsiblePartiesExcludes {
            get {
                return ResourceManager.GetString("LblResponsiblePartiesExcludes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl responsible parties includes.
        /// </summary>
        public static string LblResponsiblePartiesIncludes {
            get {
                return ResourceManager.GetString("LblResponsiblePartiesIncludes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl responsible party.
        /// </summary>
        public static string LblResponsibleParty {
            get {
                return ResourceManager.GetString("LblResponsibleParty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl role in company.
        /// </summary>
        public static string LblRoleInCompany {
            get {
                return ResourceManager.GetString("LblRoleInCompany", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl safety score.
        /// </summary>
        public static string LblSafetyScore {
            get {
                return ResourceManager.GetString("LblSafetyScore", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl saving job comments.
        /// </summary>
        public static string LblSavingJobComments {
            get {
                return ResourceManager.GetString("LblSavingJobComments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl saving job pictures.
        /// </summary>
        public static string LblSavingJobPictures {
            get {
                return ResourceManager.GetString("LblSavingJobPictures", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl saving job signature.
        /// </summary>
        public static string LblSavingJobSignature {
            get {
                return ResourceManager.GetString("LblSavingJobSignature", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl scheduled.
        /// </summary>
        public static string LblScheduled {
            get {
                return ResourceManager.GetString("LblScheduled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl selected.
        /// </summary>
        public static string LblSelected {
            get {
                return ResourceManager.GetString("LblSelected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl sent modified.
        /// </summary>
        public static string LblSentModified {
            get {
                return ResourceManager.GetString("LblSentModified", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl severity ratings.
        /// </summary>
        public static string LblSeverityRatings {
            get {
                return ResourceManager.GetString("LblSeverityRatings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl show scheduled.
        /// </summary>
        public static string LblShowScheduled {
            get {
                return ResourceManager.GetString("LblShowScheduled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl sign up free account.
        /// </summary>
        public static string LblSignUpFreeAccount {
            get {
                return ResourceManager.GetString("LblSignUpFreeAccount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl site contact.
        /// </summary>
        public static string LblSiteContact {
            get {
                return ResourceManager.GetString("LblSiteContact", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl site plan.
        /// </summary>
        public static string LblSitePlan {
            get {
                return ResourceManager.GetString("LblSitePlan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl starting sync.
        /// </summary>
        public static string LblStartingSync {
            get {
                return ResourceManager.GetString("LblStartingSync", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl status.
        /// </summary>
        public static string LblStatus {
            get {
                return ResourceManager.GetString("LblStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl sub category.
        /// </summary>
        public static string LblSubCategory {
            get {
                return ResourceManager.GetString("LblSubCategory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Submitted.
        /// </summary>
        public static string LblSubmitted {
            get {
                return ResourceManager.GetString("LblSubmitted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl sync inspection status one.
        /// </summary>
        public static string LblSyncInspectionStatusOne {
            get {
                return ResourceManager.GetString("LblSyncInspectionStatusOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl sync table.
        /// </summary>
        public static string LblSyncTable {
            get {
                return ResourceManager.GetString("LblSyncTable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl table comparison.
        /// </summary>
        public static string LblTableComparison {
            get {
                return ResourceManager.GetString("LblTableComparison", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl temp.
        /// </summary>
        public static string LblTemp {
            get {
                return ResourceManager.GetString("LblTemp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl unchecked items.
        /// </summary>
        public static string LblUncheckedItems {
            get {
                return ResourceManager.GetString("LblUncheckedItems", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl updated job detail.
        /// </summary>
        public static string LblUpdatedJobDetail {
            get {
                return ResourceManager.GetString("LblUpdatedJobDetail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl updated sub cats.
        /// </summary>
        public static string LblUpdatedSubCats {
            get {
                return ResourceManager.GetString("LblUpdatedSubCats", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl updating sub cats.
        /// </summary>
        public static string LblUpdatingSubCats {
            get {
                return ResourceManager.GetString("LblUpdatingSubCats", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl verifiedby.
        /// </summary>
        public static string LblVerifiedby {
            get {
                return ResourceManager.GetString("LblVerifiedby", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl wind.
        /// </summary>
        public static string LblWind {
            get {
                return ResourceManager.GetString("LblWind", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lbl wind gust.
        /// </summary>
        public static string LblWindGust {
            get {
                return ResourceManager.GetString("LblWindGust", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string LblYes {
            get {
                return ResourceManager.GetString("LblYes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load account setting msg.
        /// </summary>
        public static string LoadAccountSettingMsg {
            get {
                return ResourceManager.GetString("LoadAccountSettingMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load checklist error msg.
        /// </summary>
        public static string LoadChecklistErrorMsg {
            get {
                return ResourceManager.GetString("LoadChecklistErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load checklit catg sub catg msg.
        /// </summary>
        public static string LoadChecklitCatgSubCatgMsg {
            get {
                return ResourceManager.GetString("LoadChecklitCatgSubCatgMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load customer error msg.
        /// </summary>
        public static string LoadCustomerErrorMsg {
            get {
                return ResourceManager.GetString("LoadCustomerErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load job type error msg.
        /// </summary>
        public static string LoadJobTypeErrorMsg {
            get {
                return ResourceManager.GetString("LoadJobTypeErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load job warning msg.
        /// </summary>
        public static string LoadJobWarningMsg {
            get {
                return ResourceManager.GetString("LoadJobWarningMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load severity error msg.
        /// </summary>
        public static string LoadSeverityErrorMsg {
            get {
                return ResourceManager.GetString("LoadSeverityErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Location required msg.
        /// </summary>
        public static string LocationRequiredMsg {
            get {
                return ResourceManager.GetString("LocationRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login.
        /// </summary>
        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login failed alert msg.
        /// </summary>
        public static string LoginFailedAlertMsg {
            get {
                return ResourceManager.GetString("LoginFailedAlertMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login failed alert title.
        /// </summary>
        public static string LoginFailedAlertTitle {
            get {
                return ResourceManager.GetString("LoginFailedAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login success alert msg.
        /// </summary>
        public static string LoginSuccessAlertMsg {
            get {
                return ResourceManager.GetString("LoginSuccessAlertMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login success alert title.
        /// </summary>
        public static string LoginSuccessAlertTitle {
            get {
                return ResourceManager.GetString("LoginSuccessAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logout.
        /// </summary>
        public static string Logout {
            get {
                return ResourceManager.GetString("Logout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logout success msg.
        /// </summary>
        public static string LogoutSuccessMsg {
            get {
                return ResourceManager.GetString("LogoutSuccessMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Max photo validate msg.
        /// </summary>
        public static string MaxPhotoValidateMsg {
            get {
                return ResourceManager.GetString("MaxPhotoValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Back to OBS Main.
        /// </summary>
        public static string MenuBackSafetyMain {
            get {
                return ResourceManager.GetString("MenuBackSafetyMain", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Menu inspection history.
        /// </summary>
        public static string MenuInspectionHistory {
            get {
                return ResourceManager.GetString("MenuInspectionHistory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Menu inspections.
        /// </summary>
        public static string MenuInspections {
            get {
                return ResourceManager.GetString("MenuInspections", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Menu safety doc.
        /// </summary>
        public static string MenuSafetyDoc {
            get {
                return ResourceManager.GetString("MenuSafetyDoc", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Message to employee msg.
        /// </summary>
        public static string MessageToEmployeeMsg {
            get {
                return ResourceManager.GetString("MessageToEmployeeMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing company msg.
        /// </summary>
        public static string MissingCompanyMsg {
            get {
                return ResourceManager.GetString("MissingCompanyMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing company title.
        /// </summary>
        public static string MissingCompanyTitle {
            get {
                return ResourceManager.GetString("MissingCompanyTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing email msg.
        /// </summary>
        public static string MissingEmailMsg {
            get {
                return ResourceManager.GetString("MissingEmailMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing email title.
        /// </summary>
        public static string MissingEmailTitle {
            get {
                return ResourceManager.GetString("MissingEmailTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing first name msg.
        /// </summary>
        public static string MissingFirstNameMsg {
            get {
                return ResourceManager.GetString("MissingFirstNameMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing first name title.
        /// </summary>
        public static string MissingFirstNameTitle {
            get {
                return ResourceManager.GetString("MissingFirstNameTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing last name msg.
        /// </summary>
        public static string MissingLastNameMsg {
            get {
                return ResourceManager.GetString("MissingLastNameMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing last name title.
        /// </summary>
        public static string MissingLastNameTitle {
            get {
                return ResourceManager.GetString("MissingLastNameTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Network error alert title.
        /// </summary>
        public static string NetworkErrorAlertTitle {
            get {
                return ResourceManager.GetString("NetworkErrorAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Notification alert title.
        /// </summary>
        public static string NotificationAlertTitle {
            get {
                return ResourceManager.GetString("NotificationAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number contractors required msg.
        /// </summary>
        public static string NumberContractorsRequiredMsg {
            get {
                return ResourceManager.GetString("NumberContractorsRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number employees required msg.
        /// </summary>
        public static string NumberEmployeesRequiredMsg {
            get {
                return ResourceManager.GetString("NumberEmployeesRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Observations error msg.
        /// </summary>
        public static string ObservationsErrorMsg {
            get {
                return ResourceManager.GetString("ObservationsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Offline click alert msg.
        /// </summary>
        public static string OfflineClickAlertMsg {
            get {
                return ResourceManager.GetString("OfflineClickAlertMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Offline click alert title.
        /// </summary>
        public static string OfflineClickAlertTitle {
            get {
                return ResourceManager.GetString("OfflineClickAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Online click alert msg.
        /// </summary>
        public static string OnlineClickAlertMsg {
            get {
                return ResourceManager.GetString("OnlineClickAlertMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Osha standard.
        /// </summary>
        public static string OshaStandard {
            get {
                return ResourceManager.GetString("OshaStandard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pass fail assign photo msg.
        /// </summary>
        public static string PassFailAssignPhotoMsg {
            get {
                return ResourceManager.GetString("PassFailAssignPhotoMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Photo delete picture error msg.
        /// </summary>
        public static string PhotoDeletePictureErrorMsg {
            get {
                return ResourceManager.GetString("PhotoDeletePictureErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Photo sub cat instance error msg.
        /// </summary>
        public static string PhotoSubCatInstanceErrorMsg {
            get {
                return ResourceManager.GetString("PhotoSubCatInstanceErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Photo update obs error msg.
        /// </summary>
        public static string PhotoUpdateObsErrorMsg {
            get {
                return ResourceManager.GetString("PhotoUpdateObsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Photo update photo error msg.
        /// </summary>
        public static string PhotoUpdatePhotoErrorMsg {
            get {
                return ResourceManager.GetString("PhotoUpdatePhotoErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Photo update picture error msg.
        /// </summary>
        public static string PhotoUpdatePictureErrorMsg {
            get {
                return ResourceManager.GetString("PhotoUpdatePictureErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Photo upload error title.
        /// </summary>
        public static string PhotoUploadErrorTitle {
            get {
                return ResourceManager.GetString("PhotoUploadErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pic uploaded offline validate msg.
        /// </summary>
        public static string PicUploadedOfflineValidateMsg {
            get {
                return ResourceManager.GetString("PicUploadedOfflineValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Picture sub cat idv error msg.
        /// </summary>
        public static string PictureSubCatIdvErrorMsg {
            get {
                return ResourceManager.GetString("PictureSubCatIdvErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Place menu search safety docs.
        /// </summary>
        public static string PlaceMenuSearchSafetyDocs {
            get {
                return ResourceManager.GetString("PlaceMenuSearchSafetyDocs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Plan grid admins error msg.
        /// </summary>
        public static string PlanGridAdminsErrorMsg {
            get {
                return ResourceManager.GetString("PlanGridAdminsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Plan grid projects error msg.
        /// </summary>
        public static string PlanGridProjectsErrorMsg {
            get {
                return ResourceManager.GetString("PlanGridProjectsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Plangrid info error msg.
        /// </summary>
        public static string PlangridInfoErrorMsg {
            get {
                return ResourceManager.GetString("PlangridInfoErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please retry again msg.
        /// </summary>
        public static string PleaseRetryAgainMsg {
            get {
                return ResourceManager.GetString("PleaseRetryAgainMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please wait.
        /// </summary>
        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Position title required msg.
        /// </summary>
        public static string PositionTitleRequiredMsg {
            get {
                return ResourceManager.GetString("PositionTitleRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Privacy policy.
        /// </summary>
        public static string PrivacyPolicy {
            get {
                return ResourceManager.GetString("PrivacyPolicy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Process SSO alert title.
        /// </summary>
        public static string ProcessSSOAlertTitle {
            get {
                return ResourceManager.GetString("ProcessSSOAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Process SSO invalid alert msg.
        /// </summary>
        public static string ProcessSSOInvalidAlertMsg {
            get {
                return ResourceManager.GetString("ProcessSSOInvalidAlertMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Procore companies error msg.
        /// </summary>
        public static string ProcoreCompaniesErrorMsg {
            get {
                return ResourceManager.GetString("ProcoreCompaniesErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Procore info error msg.
        /// </summary>
        public static string ProcoreInfoErrorMsg {
            get {
                return ResourceManager.GetString("ProcoreInfoErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Procore projects error msg.
        /// </summary>
        public static string ProcoreProjectsErrorMsg {
            get {
                return ResourceManager.GetString("ProcoreProjectsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbt full.
        /// </summary>
        public static string RbtFull {
            get {
                return ResourceManager.GetString("RbtFull", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rbt incremental.
        /// </summary>
        public static string RbtIncremental {
            get {
                return ResourceManager.GetString("RbtIncremental", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recommendation.
        /// </summary>
        public static string Recommendation {
            get {
                return ResourceManager.GetString("Recommendation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Registration error occurred msg.
        /// </summary>
        public static string RegistrationErrorOccurredMsg {
            get {
                return ResourceManager.GetString("RegistrationErrorOccurredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Registration success msg.
        /// </summary>
        public static string RegistrationSuccessMsg {
            get {
                return ResourceManager.GetString("RegistrationSuccessMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove r ps msg.
        /// </summary>
        public static string RemoveRPsMsg {
            get {
                return ResourceManager.GetString("RemoveRPsMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove weather confirm msg.
        /// </summary>
        public static string RemoveWeatherConfirmMsg {
            get {
                return ResourceManager.GetString("RemoveWeatherConfirmMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove weather confirm title.
        /// </summary>
        public static string RemoveWeatherConfirmTitle {
            get {
                return ResourceManager.GetString("RemoveWeatherConfirmTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Removed weather msg.
        /// </summary>
        public static string RemovedWeatherMsg {
            get {
                return ResourceManager.GetString("RemovedWeatherMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report forms error msg.
        /// </summary>
        public static string ReportFormsErrorMsg {
            get {
                return ResourceManager.GetString("ReportFormsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report gen offline validate msg.
        /// </summary>
        public static string ReportGenOfflineValidateMsg {
            get {
                return ResourceManager.GetString("ReportGenOfflineValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report limited msg.
        /// </summary>
        public static string ReportLimitedMsg {
            get {
                return ResourceManager.GetString("ReportLimitedMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report send complete msg.
        /// </summary>
        public static string ReportSendCompleteMsg {
            get {
                return ResourceManager.GetString("ReportSendCompleteMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report setting access msg.
        /// </summary>
        public static string ReportSettingAccessMsg {
            get {
                return ResourceManager.GetString("ReportSettingAccessMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report settings.
        /// </summary>
        public static string ReportSettings {
            get {
                return ResourceManager.GetString("ReportSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report type validate msg.
        /// </summary>
        public static string ReportTypeValidateMsg {
            get {
                return ResourceManager.GetString("ReportTypeValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report view error occurred msg.
        /// </summary>
        public static string ReportViewErrorOccurredMsg {
            get {
                return ResourceManager.GetString("ReportViewErrorOccurredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report view requied field msg.
        /// </summary>
        public static string ReportViewRequiedFieldMsg {
            get {
                return ResourceManager.GetString("ReportViewRequiedFieldMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reset success msg.
        /// </summary>
        public static string ResetSuccessMsg {
            get {
                return ResourceManager.GetString("ResetSuccessMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reset validate email msg.
        /// </summary>
        public static string ResetValidateEmailMsg {
            get {
                return ResourceManager.GetString("ResetValidateEmailMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Safety docs validate msg.
        /// </summary>
        public static string SafetyDocsValidateMsg {
            get {
                return ResourceManager.GetString("SafetyDocsValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save email c cs error msg.
        /// </summary>
        public static string SaveEmailCCsErrorMsg {
            get {
                return ResourceManager.GetString("SaveEmailCCsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save inspection r ps error msg.
        /// </summary>
        public static string SaveInspectionRPsErrorMsg {
            get {
                return ResourceManager.GetString("SaveInspectionRPsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save weather.
        /// </summary>
        public static string SaveWeather {
            get {
                return ResourceManager.GetString("SaveWeather", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search text validate msg.
        /// </summary>
        public static string SearchTextValidateMsg {
            get {
                return ResourceManager.GetString("SearchTextValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Selected photo validate msg.
        /// </summary>
        public static string SelectedPhotoValidateMsg {
            get {
                return ResourceManager.GetString("SelectedPhotoValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Service groups error msg.
        /// </summary>
        public static string ServiceGroupsErrorMsg {
            get {
                return ResourceManager.GetString("ServiceGroupsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Signature view offine validate msg.
        /// </summary>
        public static string SignatureViewOffineValidateMsg {
            get {
                return ResourceManager.GetString("SignatureViewOffineValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Single sign on.
        /// </summary>
        public static string SingleSignOn {
            get {
                return ResourceManager.GetString("SingleSignOn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Site contact required msg.
        /// </summary>
        public static string SiteContactRequiredMsg {
            get {
                return ResourceManager.GetString("SiteContactRequiredMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sml photos msg.
        /// </summary>
        public static string SmlPhotosMsg {
            get {
                return ResourceManager.GetString("SmlPhotosMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spanish.
        /// </summary>
        public static string Spanish {
            get {
                return ResourceManager.GetString("Spanish", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sub cat instance error msg.
        /// </summary>
        public static string SubCatInstanceErrorMsg {
            get {
                return ResourceManager.GetString("SubCatInstanceErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sub cat job type error msg.
        /// </summary>
        public static string SubCatJobTypeErrorMsg {
            get {
                return ResourceManager.GetString("SubCatJobTypeErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sub cat photos error msg.
        /// </summary>
        public static string SubCatPhotosErrorMsg {
            get {
                return ResourceManager.GetString("SubCatPhotosErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sync.
        /// </summary>
        public static string Sync {
            get {
                return ResourceManager.GetString("Sync", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sync inspection error msg.
        /// </summary>
        public static string SyncInspectionErrorMsg {
            get {
                return ResourceManager.GetString("SyncInspectionErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sync inspection waiting msg.
        /// </summary>
        public static string SyncInspectionWaitingMsg {
            get {
                return ResourceManager.GetString("SyncInspectionWaitingMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sync inspections offline msg.
        /// </summary>
        public static string SyncInspectionsOfflineMsg {
            get {
                return ResourceManager.GetString("SyncInspectionsOfflineMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sync tab click validate msg.
        /// </summary>
        public static string SyncTabClickValidateMsg {
            get {
                return ResourceManager.GetString("SyncTabClickValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sync table error msg.
        /// </summary>
        public static string SyncTableErrorMsg {
            get {
                return ResourceManager.GetString("SyncTableErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Synced success msg.
        /// </summary>
        public static string SyncedSuccessMsg {
            get {
                return ResourceManager.GetString("SyncedSuccessMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Synclog error msg.
        /// </summary>
        public static string SynclogErrorMsg {
            get {
                return ResourceManager.GetString("SynclogErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Synclog success alert msg.
        /// </summary>
        public static string SynclogSuccessAlertMsg {
            get {
                return ResourceManager.GetString("SynclogSuccessAlertMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Synclog success alert title.
        /// </summary>
        public static string SynclogSuccessAlertTitle {
            get {
                return ResourceManager.GetString("SynclogSuccessAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Terms of use.
        /// </summary>
        public static string TermsOfUse {
            get {
                return ResourceManager.GetString("TermsOfUse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Two list validate msg.
        /// </summary>
        public static string TwoListValidateMsg {
            get {
                return ResourceManager.GetString("TwoListValidateMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Txt address 1.
        /// </summary>
        public static string TxtAddress1 {
            get {
                return ResourceManager.GetString("TxtAddress1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Txt address 2.
        /// </summary>
        public static string TxtAddress2 {
            get {
                return ResourceManager.GetString("TxtAddress2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Txt cell phone.
        /// </summary>
        public static string TxtCellPhone {
            get {
                return ResourceManager.GetString("TxtCellPhone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Txt city.
        /// </summary>
        public static string TxtCity {
            get {
                return ResourceManager.GetString("TxtCity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Txt company.
        /// </summary>
        public static string TxtCompany {
            get {
                return ResourceManager.GetString("TxtCompany", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Txt email confirmation.
        /// </summary>
        public static string TxtEmailConfirmation {
            get {
                return ResourceManager.GetString("TxtEmailConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Txt first name.
        /// </summary>
        public static string TxtFirstName {
            get {
                return ResourceManager.GetString("TxtFirstName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Txt job title position.
        /// </summary>
        public static string TxtJobTitlePosition {
            get {
                return ResourceManager.GetString("TxtJobTitlePosition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Txt last name.
        /// </summary>
        public static string TxtLastName {
            get {
                return ResourceManager.GetString("TxtLastName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Txt work email.
        /// </summary>
        public static string TxtWorkEmail {
            get {
                return ResourceManager.GetString("TxtWorkEmail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Txt work phone.
        /// </summary>
        public static string TxtWorkPhone {
            get {
                return ResourceManager.GetString("TxtWorkPhone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Txt zip code.
        /// </summary>
        public static string TxtZipCode {
            get {
                return ResourceManager.GetString("TxtZipCode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update job comments error msg.
        /// </summary>
        public static string UpdateJobCommentsErrorMsg {
            get {
                return ResourceManager.GetString("UpdateJobCommentsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update job error msg.
        /// </summary>
        public static string UpdateJobErrorMsg {
            get {
                return ResourceManager.GetString("UpdateJobErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update job wx error msg.
        /// </summary>
        public static string UpdateJobWxErrorMsg {
            get {
                return ResourceManager.GetString("UpdateJobWxErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update obs error msg.
        /// </summary>
        public static string UpdateObsErrorMsg {
            get {
                return ResourceManager.GetString("UpdateObsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update photo error msg.
        /// </summary>
        public static string UpdatePhotoErrorMsg {
            get {
                return ResourceManager.GetString("UpdatePhotoErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update photo sub cat error msg.
        /// </summary>
        public static string UpdatePhotoSubCatErrorMsg {
            get {
                return ResourceManager.GetString("UpdatePhotoSubCatErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update photo sub cat view error msg.
        /// </summary>
        public static string UpdatePhotoSubCatViewErrorMsg {
            get {
                return ResourceManager.GetString("UpdatePhotoSubCatViewErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update picture error msg.
        /// </summary>
        public static string UpdatePictureErrorMsg {
            get {
                return ResourceManager.GetString("UpdatePictureErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update resp party error msg.
        /// </summary>
        public static string UpdateRespPartyErrorMsg {
            get {
                return ResourceManager.GetString("UpdateRespPartyErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update resp party problem msg.
        /// </summary>
        public static string UpdateRespPartyProblemMsg {
            get {
                return ResourceManager.GetString("UpdateRespPartyProblemMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update resp party sub cat error msg.
        /// </summary>
        public static string UpdateRespPartySubCatErrorMsg {
            get {
                return ResourceManager.GetString("UpdateRespPartySubCatErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update signature error msg.
        /// </summary>
        public static string UpdateSignatureErrorMsg {
            get {
                return ResourceManager.GetString("UpdateSignatureErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Upgrade full version msg.
        /// </summary>
        public static string UpgradeFullVersionMsg {
            get {
                return ResourceManager.GetString("UpgradeFullVersionMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Upgrade full version title.
        /// </summary>
        public static string UpgradeFullVersionTitle {
            get {
                return ResourceManager.GetString("UpgradeFullVersionTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User settings error msg.
        /// </summary>
        public static string UserSettingsErrorMsg {
            get {
                return ResourceManager.GetString("UserSettingsErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Users apple pay error msg.
        /// </summary>
        public static string UsersApplePayErrorMsg {
            get {
                return ResourceManager.GetString("UsersApplePayErrorMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Users apple pay free msg.
        /// </summary>
        public static string UsersApplePayFreeMsg {
            get {
                return ResourceManager.GetString("UsersApplePayFreeMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Users apple pay full msg.
        /// </summary>
        public static string UsersApplePayFullMsg {
            get {
                return ResourceManager.GetString("UsersApplePayFullMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning alert title.
        /// </summary>
        public static string WarningAlertTitle {
            get {
                return ResourceManager.GetString("WarningAlertTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to What next msg.
        /// </summary>
        public static string WhatNextMsg {
            get {
                return ResourceManager.GetString("WhatNextMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yes no assign photo msg.
        /// </summary>
        public static string YesNoAssignPhotoMsg {
            get {
                return ResourceManager.GetString("YesNoAssignPhotoMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Resx.
        /// </summary>
        public static string resx {
            get {
                return ResourceManager.GetString("resx", resourceCulture);
            }
        }
    }
}
