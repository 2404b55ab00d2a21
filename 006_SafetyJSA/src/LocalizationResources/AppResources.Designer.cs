namespace SafetyJSA.LocalizationResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal AppResources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SafetyJSA.LocalizationResources.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AccessCodeRequiredMsg {
            get {
                return ResourceManager.GetString("AccessCodeRequiredMsg", resourceCulture);
            }
        }
                public static string AccountOnHoldMsg {
            get {
                return ResourceManager.GetString("AccountOnHoldMsg", resourceCulture);
            }
        }
                public static string AccountUpgradeMsg {
            get {
                return ResourceManager.GetString("AccountUpgradeMsg", resourceCulture);
            }
        }
                public static string BtnAdd {
            get {
                return ResourceManager.GetString("BtnAdd", resourceCulture);
            }
        }
                public static string BtnAddNewUser {
            get {
                return ResourceManager.GetString("BtnAddNewUser", resourceCulture);
            }
        }
                public static string BtnCancel {
            get {
                return ResourceManager.GetString("BtnCancel", resourceCulture);
            }
        }
                public static string BtnClone {
            get {
                return ResourceManager.GetString("BtnClone", resourceCulture);
            }
        }
                public static string BtnClose {
            get {
                return ResourceManager.GetString("BtnClose", resourceCulture);
            }
        }
                public static string BtnDelete {
            get {
                return ResourceManager.GetString("BtnDelete", resourceCulture);
            }
        }
                public static string BtnDeleteAccount {
            get {
                return ResourceManager.GetString("BtnDeleteAccount", resourceCulture);
            }
        }
                public static string BtnDeleteAll {
            get {
                return ResourceManager.GetString("BtnDeleteAll", resourceCulture);
            }
        }
                public static string BtnDeleteAllOfflineJSAs {
            get {
                return ResourceManager.GetString("BtnDeleteAllOfflineJSAs", resourceCulture);
            }
        }
                public static string BtnDeletePhoto {
            get {
                return ResourceManager.GetString("BtnDeletePhoto", resourceCulture);
            }
        }
                public static string BtnDeleteSignature {
            get {
                return ResourceManager.GetString("BtnDeleteSignature", resourceCulture);
            }
        }
                public static string BtnDeleteUsers {
            get {
                return ResourceManager.GetString("BtnDeleteUsers", resourceCulture);
            }
        }
                public static string BtnDownload {
            get {
                return ResourceManager.GetString("BtnDownload", resourceCulture);
            }
        }
                public static string BtnDownloadOfflineDatabases {
            get {
                return ResourceManager.GetString("BtnDownloadOfflineDatabases", resourceCulture);
            }
        }
                public static string BtnDownloadSelectedJSAs {
            get {
                return ResourceManager.GetString("BtnDownloadSelectedJSAs", resourceCulture);
            }
        }
                public static string BtnEmailJSADocument {
            get {
                return ResourceManager.GetString("BtnEmailJSADocument", resourceCulture);
            }
        }
                public static string BtnEmailMyCredentials {
            get {
                return ResourceManager.GetString("BtnEmailMyCredentials", resourceCulture);
            }
        }
                public static string BtnEmailSupport {
            get {
                return ResourceManager.GetString("BtnEmailSupport", resourceCulture);
            }
        }
                public static string BtnGoOffline {
            get {
                return ResourceManager.GetString("BtnGoOffline", resourceCulture);
            }
        }
                public static string BtnJSAsOffline {
            get {
                return ResourceManager.GetString("BtnJSAsOffline", resourceCulture);
            }
        }
                public static string BtnLogin {
            get {
                return ResourceManager.GetString("BtnLogin", resourceCulture);
            }
        }
                public static string BtnNewJSA {
            get {
                return ResourceManager.GetString("BtnNewJSA", resourceCulture);
            }
        }
                public static string BtnOK {
            get {
                return ResourceManager.GetString("BtnOK", resourceCulture);
            }
        }
                public static string BtnOkSmall {
            get {
                return ResourceManager.GetString("BtnOkSmall", resourceCulture);
            }
        }
                public static string BtnOkay {
            get {
                return ResourceManager.GetString("BtnOkay", resourceCulture);
            }
        }
                public static string BtnPreviewJSADocument {
            get {
                return ResourceManager.GetString("BtnPreviewJSADocument", resourceCulture);
            }
        }
                public static string BtnRegister {
            get {
                return ResourceManager.GetString("BtnRegister", resourceCulture);
            }
        }
                public static string BtnRequestApproval {
            get {
                return ResourceManager.GetString("BtnRequestApproval", resourceCulture);
            }
        }
                public static string BtnSSOLOGIN {
            get {
                return ResourceManager.GetString("BtnSSOLOGIN", resourceCulture);
            }
        }
                public static string BtnSaveNewJSA {
            get {
                return ResourceManager.GetString("BtnSaveNewJSA", resourceCulture);
            }
        }
                public static string BtnSaveSignature {
            get {
                return ResourceManager.GetString("BtnSaveSignature", resourceCulture);
            }
        }
                public static string BtnSaveUser {
            get {
                return ResourceManager.GetString("BtnSaveUser", resourceCulture);
            }
        }
                public static string BtnSaveUsers {
            get {
                return ResourceManager.GetString("BtnSaveUsers", resourceCulture);
            }
        }
                public static string BtnSelectAll {
            get {
                return ResourceManager.GetString("BtnSelectAll", resourceCulture);
            }
        }
                public static string BtnSyncJSACloud {
            get {
                return ResourceManager.GetString("BtnSyncJSACloud", resourceCulture);
            }
        }
                public static string BtnUnselectAll {
            get {
                return ResourceManager.GetString("BtnUnselectAll", resourceCulture);
            }
        }
                public static string BtnUpdate {
            get {
                return ResourceManager.GetString("BtnUpdate", resourceCulture);
            }
        }
                public static string BtnUploadPhoto {
            get {
                return ResourceManager.GetString("BtnUploadPhoto", resourceCulture);
            }
        }
                public static string BtnUserSearch {
            get {
                return ResourceManager.GetString("BtnUserSearch", resourceCulture);
            }
        }
                public static string BusyMessageDeleting {
            get {
                return ResourceManager.GetString("BusyMessageDeleting", resourceCulture);
            }
        }
                public static string BusyMessagePleaseWait {
            get {
                return ResourceManager.GetString("BusyMessagePleaseWait", resourceCulture);
            }
        }
                public static string BusyMessageSyncingJSA {
            get {
                return ResourceManager.GetString("BusyMessageSyncingJSA", resourceCulture);
            }
        }
                public static string ChkAllField {
            get {
                return ResourceManager.GetString("ChkAllField", resourceCulture);
            }
        }
                public static string ChkAllUsers {
            get {
                return ResourceManager.GetString("ChkAllUsers", resourceCulture);
            }
        }
                public static string ChkListJSASectionOptions {
            get {
                return ResourceManager.GetString("ChkListJSASectionOptions", resourceCulture);
            }
        }
                public static string ChkSave {
            get {
                return ResourceManager.GetString("ChkSave", resourceCulture);
            }
        }
                public static string ChkUserGroups {
            get {
                return ResourceManager.GetString("ChkUserGroups", resourceCulture);
            }
        }
                public static string ConfirmEmailMsg {
            get {
                return ResourceManager.GetString("ConfirmEmailMsg", resourceCulture);
            }
        }
                public static string DdlChemical {
            get {
                return ResourceManager.GetString("DdlChemical", resourceCulture);
            }
        }
                public static string DdlItemHigh {
            get {
                return ResourceManager.GetString("DdlItemHigh", resourceCulture);
            }
        }
                public static string DdlItemLow {
            get {
                return ResourceManager.GetString("DdlItemLow", resourceCulture);
            }
        }
                public static string DdlItemMedium {
            get {
                return ResourceManager.GetString("DdlItemMedium", resourceCulture);
            }
        }
                public static string DdlJSABankGroup {
            get {
                return ResourceManager.GetString("DdlJSABankGroup", resourceCulture);
            }
        }
                public static string DdlRiskLevel {
            get {
                return ResourceManager.GetString("DdlRiskLevel", resourceCulture);
            }
        }
                public static string DdlState {
            get {
                return ResourceManager.GetString("DdlState", resourceCulture);
            }
        }
                public static string DdlSyncJSA {
            get {
                return ResourceManager.GetString("DdlSyncJSA", resourceCulture);
            }
        }
                public static string DdlTask {
            get {
                return ResourceManager.GetString("DdlTask", resourceCulture);
            }
        }
                public static string DeleteAccountConfirmMsg {
            get {
                return ResourceManager.GetString("DeleteAccountConfirmMsg", resourceCulture);
            }
        }
                public static string DeleteAccountErrorMsg {
            get {
                return ResourceManager.GetString("DeleteAccountErrorMsg", resourceCulture);
            }
        }
                public static string DeleteAccountSuccessMsg {
            get {
                return ResourceManager.GetString("DeleteAccountSuccessMsg", resourceCulture);
            }
        }
                public static string DeleteAllOfflineJSAsConfirmMsg {
            get {
                return ResourceManager.GetString("DeleteAllOfflineJSAsConfirmMsg", resourceCulture);
            }
        }
                public static string DeleteEmployeeConfirmMsg {
            get {
                return ResourceManager.GetString("DeleteEmployeeConfirmMsg", resourceCulture);
            }
        }
                public static string DeleteEmployeeSuccessMsg {
            get {
                return ResourceManager.GetString("DeleteEmployeeSuccessMsg", resourceCulture);
            }
        }
                public static string EmailNotFoundMsg {
            get {
                return ResourceManager.GetString("EmailNotFoundMsg", resourceCulture);
            }
        }
                public static string EmailRequiredMsg {
            get {
                return ResourceManager.GetString("EmailRequiredMsg", resourceCulture);
            }
        }
                public static string EmailSentMsg {
            get {
                return ResourceManager.GetString("EmailSentMsg", resourceCulture);
            }
        }
                public static string EmailServerErrorMsg {
            get {
                return ResourceManager.GetString("EmailServerErrorMsg", resourceCulture);
            }
        }
                public static string EmailSuccessVerificationMsg {
            get {
                return ResourceManager.GetString("EmailSuccessVerificationMsg", resourceCulture);
            }
        }
                public static string EmailsDontMatchMsg {
            get {
                return ResourceManager.GetString("EmailsDontMatchMsg", resourceCulture);
            }
        }
                public static string ErrorOccurredMsg {
            get {
                return ResourceManager.GetString("ErrorOccurredMsg", resourceCulture);
            }
        }
                public static string ExpiredAccountMsg {
            get {
                return ResourceManager.GetString("ExpiredAccountMsg", resourceCulture);
            }
        }
                public static string GoOfflineMsg {
            get {
                return ResourceManager.GetString("GoOfflineMsg", resourceCulture);
            }
        }
                public static string InvalidAccessCodeMsg {
            get {
                return ResourceManager.GetString("InvalidAccessCodeMsg", resourceCulture);
            }
        }
                public static string InvalidConfirmEmailMsg {
            get {
                return ResourceManager.GetString("InvalidConfirmEmailMsg", resourceCulture);
            }
        }
                public static string InvalidEmailMsg {
            get {
                return ResourceManager.GetString("InvalidEmailMsg", resourceCulture);
            }
        }
                public static string InvalidLoginMsg {
            get {
                return ResourceManager.GetString("InvalidLoginMsg", resourceCulture);
            }
        }
                public static string InvalidUsernamePasswordMsg {
            get {
                return ResourceManager.GetString("InvalidUsernamePasswordMsg", resourceCulture);
            }
        }
                public static string JSASourceJSABank {
            get {
                return ResourceManager.GetString("JSASourceJSABank", resourceCulture);
            }
        }
                public static string JSASourceStandard {
            get {
                return ResourceManager.GetString("JSASourceStandard", resourceCulture);
            }
        }
                public static string LblAccessCode {
            get {
                return ResourceManager.GetString("LblAccessCode", resourceCulture);
            }
        }
                public static string LblAccountAuthentication {
            get {
                return ResourceManager.GetString("LblAccountAuthentication", resourceCulture);
            }
        }
                public static string LblApproved {
            get {
                return ResourceManager.GetString("LblApproved", resourceCulture);
            }
        }
                public static string LblAutoCropImages {
            get {
                return ResourceManager.GetString("LblAutoCropImages", resourceCulture);
            }
        }
                public static string LblChemicals {
            get {
                return ResourceManager.GetString("LblChemicals", resourceCulture);
            }
        }
                public static string LblControl {
            get {
                return ResourceManager.GetString("LblControl", resourceCulture);
            }
        }
                public static string LblControls {
            get {
                return ResourceManager.GetString("LblControls", resourceCulture);
            }
        }
                public static string LblCreateAccount {
            get {
                return ResourceManager.GetString("LblCreateAccount", resourceCulture);
            }
        }
                public static string LblCreateNewJSA {
            get {
                return ResourceManager.GetString("LblCreateNewJSA", resourceCulture);
            }
        }
                public static string LblDeleteAllOfflineJSAs {
            get {
                return ResourceManager.GetString("LblDeleteAllOfflineJSAs", resourceCulture);
            }
        }
                public static string LblDownloadOfflineDatabases {
            get {
                return ResourceManager.GetString("LblDownloadOfflineDatabases", resourceCulture);
            }
        }
                public static string LblEditDescriptionAutoCrop {
            get {
                return ResourceManager.GetString("LblEditDescriptionAutoCrop", resourceCulture);
            }
        }
                public static string LblEditTask {
            get {
                return ResourceManager.GetString("LblEditTask", resourceCulture);
            }
        }
                public static string LblEmailUsername {
            get {
                return ResourceManager.GetString("LblEmailUsername", resourceCulture);
            }
        }
                public static string LblEnterControl {
            get {
                return ResourceManager.GetString("LblEnterControl", resourceCulture);
            }
        }
                public static string LblEnterHazard {
            get {
                return ResourceManager.GetString("LblEnterHazard", resourceCulture);
            }
        }
                public static string LblEnterPageBreak {
            get {
                return ResourceManager.GetString("LblEnterPageBreak", resourceCulture);
            }
        }
                public static string LblForgotUsername {
            get {
                return ResourceManager.GetString("LblForgotUsername", resourceCulture);
            }
        }
                public static string LblFormatHazard {
            get {
                return ResourceManager.GetString("LblFormatHazard", resourceCulture);
            }
        }
                public static string LblFormatLastUpdate {
            get {
                return ResourceManager.GetString("LblFormatLastUpdate", resourceCulture);
            }
        }
                public static string LblFormatLocation {
            get {
                return ResourceManager.GetString("LblFormatLocation", resourceCulture);
            }
        }
                public static string LblFormatNotes {
            get {
                return ResourceManager.GetString("LblFormatNotes", resourceCulture);
            }
        }
                public static string LblFormatRefNo {
            get {
                return ResourceManager.GetString("LblFormatRefNo", resourceCulture);
            }
        }
                public static string LblFormatTask {
            get {
                return ResourceManager.GetString("LblFormatTask", resourceCulture);
            }
        }
                public static string LblHazard {
            get {
                return ResourceManager.GetString("LblHazard", resourceCulture);
            }
        }
                public static string LblHazards {
            get {
                return ResourceManager.GetString("LblHazards", resourceCulture);
            }
        }
                public static string LblIncludeAttendees {
            get {
                return ResourceManager.GetString("LblIncludeAttendees", resourceCulture);
            }
        }
                public static string LblIncludeChemical {
            get {
                return ResourceManager.GetString("LblIncludeChemical", resourceCulture);
            }
        }
                public static string LblIncludeFooter {
            get {
                return ResourceManager.GetString("LblIncludeFooter", resourceCulture);
            }
        }
                public static string LblIncludeHeader {
            get {
                return ResourceManager.GetString("LblIncludeHeader", resourceCulture);
            }
        }
                public static string LblIncludePhotos {
            get {
                return ResourceManager.GetString("LblIncludePhotos", resourceCulture);
            }
        }
                public static string LblIncludeTrainingPPE {
            get {
                return ResourceManager.GetString("LblIncludeTrainingPPE", resourceCulture);
            }
        }
                public static string LblJSABank {
            get {
                return ResourceManager.GetString("LblJSABank", resourceCulture);
            }
        }
                public static string LblJSAsOffline {
            get {
                return ResourceManager.GetString("LblJSAsOffline", resourceCulture);
            }
        }
                public static string LblLoading {
            get {
                return ResourceManager.GetString("LblLoading", resourceCulture);
            }
        }
                public static string LblLoggedIn {
            get {
                return ResourceManager.GetString("LblLoggedIn", resourceCulture);
            }
        }
                public static string LblLoggedInAs {
            get {
                return ResourceManager.GetString("LblLoggedInAs", resourceCulture);
            }
        }
                public static string LblLoginAssistanceSupport {
            get {
                return ResourceManager.GetString("LblLoginAssistanceSupport", resourceCulture);
            }
        }
                public static string LblLogout {
            get {
                return ResourceManager.GetString("LblLogout", resourceCulture);
            }
        }
                public static string LblManageUsers {
            get {
                return ResourceManager.GetString("LblManageUsers", resourceCulture);
            }
        }
                public static string LblMyJSAs {
            get {
                return ResourceManager.GetString("LblMyJSAs", resourceCulture);
            }
        }
                public static string LblNeedsApproval {
            get {
                return ResourceManager.GetString("LblNeedsApproval", resourceCulture);
            }
        }
                public static string LblNewTask {
            get {
                return ResourceManager.GetString("LblNewTask", resourceCulture);
            }
        }
                public static string LblOffline {
            get {
                return ResourceManager.GetString("LblOffline", resourceCulture);
            }
        }
                public static string LblOnline {
            get {
                return ResourceManager.GetString("LblOnline", resourceCulture);
            }
        }
                public static string LblOptionalAllowSelectUsers {
            get {
                return ResourceManager.GetString("LblOptionalAllowSelectUsers", resourceCulture);
            }
        }
                public static string LblPassword {
            get {
                return ResourceManager.GetString("LblPassword", resourceCulture);
            }
        }
                public static string LblPendingApproval {
            get {
                return ResourceManager.GetString("LblPendingApproval", resourceCulture);
            }
        }
                public static string LblPhoneExt {
            get {
                return ResourceManager.GetString("LblPhoneExt", resourceCulture);
            }
        }
                public static string LblRequiredPPE {
            get {
                return ResourceManager.GetString("LblRequiredPPE", resourceCulture);
            }
        }
                public static string LblResetPassword {
            get {
                return ResourceManager.GetString("LblResetPassword", resourceCulture);
            }
        }
                public static string LblSearchUsersGroup {
            get {
                return ResourceManager.GetString("LblSearchUsersGroup", resourceCulture);
            }
        }
                public static string LblSelectGroup {
            get {
                return ResourceManager.GetString("LblSelectGroup", resourceCulture);
            }
        }
                public static string LblSelectJSA {
            get {
                return ResourceManager.GetString("LblSelectJSA", resourceCulture);
            }
        }
                public static string LblSelectJSADownloadOffline {
            get {
                return ResourceManager.GetString("LblSelectJSADownloadOffline", resourceCulture);
            }
        }
                public static string LblSelectRrequiredUsers {
            get {
                return ResourceManager.GetString("LblSelectRrequiredUsers", resourceCulture);
            }
        }
                public static string LblSignUpAccount {
            get {
                return ResourceManager.GetString("LblSignUpAccount", resourceCulture);
            }
        }
                public static string LblSyncJSACloud {
            get {
                return ResourceManager.GetString("LblSyncJSACloud", resourceCulture);
            }
        }
                public static string LblTapEditPhoto {
            get {
                return ResourceManager.GetString("LblTapEditPhoto", resourceCulture);
            }
        }
                public static string LblTask {
            get {
                return ResourceManager.GetString("LblTask", resourceCulture);
            }
        }
                public static string LblTasks {
            get {
                return ResourceManager.GetString("LblTasks", resourceCulture);
            }
        }
                public static string LblWorkOnline {
            get {
                return ResourceManager.GetString("LblWorkOnline", resourceCulture);
            }
        }
                public static string Lblor {
            get {
                return ResourceManager.GetString("Lblor", resourceCulture);
            }
        }
                public static string LogCouldNotSave {
            get {
                return ResourceManager.GetString("LogCouldNotSave", resourceCulture);
            }
        }
                public static string LogDownloadChemicals {
            get {
                return ResourceManager.GetString("LogDownloadChemicals", resourceCulture);
            }
        }
                public static string LogDownloadComplete {
            get {
                return ResourceManager.GetString("LogDownloadComplete", resourceCulture);
            }
        }
                public static string LogDownloadControls {
            get {
                return ResourceManager.GetString("LogDownloadControls", resourceCulture);
            }
        }
                public static string LogDownloadHazards {
            get {
                return ResourceManager.GetString("LogDownloadHazards", resourceCulture);
            }
        }
                public static string LogDownloadPPE {
            get {
                return ResourceManager.GetString("LogDownloadPPE", resourceCulture);
            }
        }
                public static string LogDownloadTrainings {
            get {
                return ResourceManager.GetString("LogDownloadTrainings", resourceCulture);
            }
        }
                public static string LogDownloadUserGroups {
            get {
                return ResourceManager.GetString("LogDownloadUserGroups", resourceCulture);
            }
        }
                public static string LogDownloadUsers {
            get {
                return ResourceManager.GetString("LogDownloadUsers", resourceCulture);
            }
        }
                public static string LogDownloading {
            get {
                return ResourceManager.GetString("LogDownloading", resourceCulture);
            }
        }
                public static string LogNo {
            get {
                return ResourceManager.GetString("LogNo", resourceCulture);
            }
        }
                public static string LogSaved {
            get {
                return ResourceManager.GetString("LogSaved", resourceCulture);
            }
        }
                public static string LogSaving {
            get {
                return ResourceManager.GetString("LogSaving", resourceCulture);
            }
        }
                public static string LogToTheDatabase {
            get {
                return ResourceManager.GetString("LogToTheDatabase", resourceCulture);
            }
        }
                public static string LogUserGroupXReferences {
            get {
                return ResourceManager.GetString("LogUserGroupXReferences", resourceCulture);
            }
        }
                public static string LogWereDownloaded {
            get {
                return ResourceManager.GetString("LogWereDownloaded", resourceCulture);
            }
        }
                public static string LoginSuccessMsg {
            get {
                return ResourceManager.GetString("LoginSuccessMsg", resourceCulture);
            }
        }
                public static string LogoutSuccessMsg {
            get {
                return ResourceManager.GetString("LogoutSuccessMsg", resourceCulture);
            }
        }
                public static string MenuBackEHSMain {
            get {
                return ResourceManager.GetString("MenuBackEHSMain", resourceCulture);
            }
        }
                public static string MenuBackSafetyMain {
            get {
                return ResourceManager.GetString("MenuBackSafetyMain", resourceCulture);
            }
        }
                public static string MenuDocumentCentral {
            get {
                return ResourceManager.GetString("MenuDocumentCentral", resourceCulture);
            }
        }
                public static string MenuJSAs {
            get {
                return ResourceManager.GetString("MenuJSAs", resourceCulture);
            }
        }
                public static string MenuManageUsers {
            get {
                return ResourceManager.GetString("MenuManageUsers", resourceCulture);
            }
        }
                public static string MenuSafetyDocs {
            get {
                return ResourceManager.GetString("MenuSafetyDocs", resourceCulture);
            }
        }
                public static string MenuSettings {
            get {
                return ResourceManager.GetString("MenuSettings", resourceCulture);
            }
        }
                public static string MissingCompanyMsg {
            get {
                return ResourceManager.GetString("MissingCompanyMsg", resourceCulture);
            }
        }
                public static string MissingEmailMsg {
            get {
                return ResourceManager.GetString("MissingEmailMsg", resourceCulture);
            }
        }
                public static string MissingFirstNameMsg {
            get {
                return ResourceManager.GetString("MissingFirstNameMsg", resourceCulture);
            }
        }
                public static string MissingLastNameMsg {
            get {
                return ResourceManager.GetString("MissingLastNameMsg", resourceCulture);
            }
        }
                public static string MsgAlreadyDownloaded {
            get {
                return ResourceManager.GetString("MsgAlreadyDownloaded", resourceCulture);
            }
        }
                public static string MsgCloneJSA {
            get {
                return ResourceManager.GetString("MsgCloneJSA", resourceCulture);
            }
        }
                public static string MsgConfirmDownloadJSAs {
            get {
                return ResourceManager.GetString("MsgConfirmDownloadJSAs", resourceCulture);
            }
        }
                public static string MsgDeleteChemical {
            get {
                return ResourceManager.GetString("MsgDeleteChemical", resourceCulture);
            }
        }
                public static string MsgDeleteJSA {
            get {
                return ResourceManager.GetString("MsgDeleteJSA", resourceCulture);
            }
        }
                public static string MsgDeletePhoto {
            get {
                return ResourceManager.GetString("MsgDeletePhoto", resourceCulture);
            }
        }
                public static string MsgDeleteSuccessTask {
            get {
                return ResourceManager.GetString("MsgDeleteSuccessTask", resourceCulture);
            }
        }
                public static string MsgDeleteTask {
            get {
                return ResourceManager.GetString("MsgDeleteTask", resourceCulture);
            }
        }
                public static string MsgDeletedPhoto {
            get {
                return ResourceManager.GetString("MsgDeletedPhoto", resourceCulture);
            }
        }
                public static string MsgDownloadComplete {
            get {
                return ResourceManager.GetString("MsgDownloadComplete", resourceCulture);
            }
        }
                public static string MsgEmailRequestSent {
            get {
                return ResourceManager.GetString("MsgEmailRequestSent", resourceCulture);
            }
        }
                public static string MsgEmailSent {
            get {
                return ResourceManager.GetString("MsgEmailSent", resourceCulture);
            }
        }
                public static string MsgEmailSentTo {
            get {
                return ResourceManager.GetString("MsgEmailSentTo", resourceCulture);
            }
        }
                public static string MsgPreviewPDF {
            get {
                return ResourceManager.GetString("MsgPreviewPDF", resourceCulture);
            }
        }
                public static string MsgProblemCloningJSA {
            get {
                return ResourceManager.GetString("MsgProblemCloningJSA", resourceCulture);
            }
        }
                public static string MsgProblemDeletingJSA {
            get {
                return ResourceManager.GetString("MsgProblemDeletingJSA", resourceCulture);
            }
        }
                public static string MsgSaveJSA {
            get {
                return ResourceManager.GetString("MsgSaveJSA", resourceCulture);
            }
        }
                public static string MsgSaveUser {
            get {
                return ResourceManager.GetString("MsgSaveUser", resourceCulture);
            }
        }
                public static string MsgSuccessDeletePhoto {
            get {
                return ResourceManager.GetString("MsgSuccessDeletePhoto", resourceCulture);
            }
        }
                public static string MsgThe {
            get {
                return ResourceManager.GetString("MsgThe", resourceCulture);
            }
        }
                public static string MsgUploadFailed {
            get {
                return ResourceManager.GetString("MsgUploadFailed", resourceCulture);
            }
        }
                public static string MsgUploadPhoto {
            get {
                return ResourceManager.GetString("MsgUploadPhoto", resourceCulture);
            }
        }
                public static string OfflineJSAsDeletedMsg {
            get {
                return ResourceManager.GetString("OfflineJSAsDeletedMsg", resourceCulture);
            }
        }
                public static string OptionAllJSAs {
            get {
                return ResourceManager.GetString("OptionAllJSAs", resourceCulture);
            }
        }
                public static string PhldrYourEmailAddress {
            get {
                return ResourceManager.GetString("PhldrYourEmailAddress", resourceCulture);
            }
        }
                public static string PholderSearchDocumentCentral {
            get {
                return ResourceManager.GetString("PholderSearchDocumentCentral", resourceCulture);
            }
        }
                public static string PholderSearchSafetyDocs {
            get {
                return ResourceManager.GetString("PholderSearchSafetyDocs", resourceCulture);
            }
        }
                public static string PhotoPickrTakePhoto {
            get {
                return ResourceManager.GetString("PhotoPickrTakePhoto", resourceCulture);
            }
        }
                public static string RbtReportFormat {
            get {
                return ResourceManager.GetString("RbtReportFormat", resourceCulture);
            }
        }
                public static string RbtWord {
            get {
                return ResourceManager.GetString("RbtWord", resourceCulture);
            }
        }
                public static string RegisterSuccessMsg {
            get {
                return ResourceManager.GetString("RegisterSuccessMsg", resourceCulture);
            }
        }
                public static string RequiredEmailMsg {
            get {
                return ResourceManager.GetString("RequiredEmailMsg", resourceCulture);
            }
        }
                public static string RequiredFirstNameMsg {
            get {
                return ResourceManager.GetString("RequiredFirstNameMsg", resourceCulture);
            }
        }
                public static string RequiredLastNameMsg {
            get {
                return ResourceManager.GetString("RequiredLastNameMsg", resourceCulture);
            }
        }
                public static string RequiredLeastGroupMsg {
            get {
                return ResourceManager.GetString("RequiredLeastGroupMsg", resourceCulture);
            }
        }
                public static string ResetPasswordSentMsg {
            get {
                return ResourceManager.GetString("ResetPasswordSentMsg", resourceCulture);
            }
        }
                public static string SyncCompleteMsg {
            get {
                return ResourceManager.GetString("SyncCompleteMsg", resourceCulture);
            }
        }
                public static string TabAccount {
            get {
                return ResourceManager.GetString("TabAccount", resourceCulture);
            }
        }
                public static string TabDownload {
            get {
                return ResourceManager.GetString("TabDownload", resourceCulture);
            }
        }
                public static string TabSync {
            get {
                return ResourceManager.GetString("TabSync", resourceCulture);
            }
        }
                public static string TitleAccessCodeRequired {
            get {
                return ResourceManager.GetString("TitleAccessCodeRequired", resourceCulture);
            }
        }
                public static string TitleAccountOnHold {
            get {
                return ResourceManager.GetString("TitleAccountOnHold", resourceCulture);
            }
        }
                public static string TitleAlert {
            get {
                return ResourceManager.GetString("TitleAlert", resourceCulture);
            }
        }
                public static string TitleAlreadyDownloaded {
            get {
                return ResourceManager.GetString("TitleAlreadyDownloaded", resourceCulture);
            }
        }
                public static string TitleCloneJSA {
            get {
                return ResourceManager.GetString("TitleCloneJSA", resourceCulture);
            }
        }
                public static string TitleCloneSuccessJSA {
            get {
                return ResourceManager.GetString("TitleCloneSuccessJSA", resourceCulture);
            }
        }
                public static string TitleConfirmDelete {
            get {
                return ResourceManager.GetString("TitleConfirmDelete", resourceCulture);
            }
        }
                public static string TitleConfirmDownloadJSAs {
            get {
                return ResourceManager.GetString("TitleConfirmDownloadJSAs", resourceCulture);
            }
        }
                public static string TitleConfirmEmail {
            get {
                return ResourceManager.GetString("TitleConfirmEmail", resourceCulture);
            }
        }
                public static string TitleCreateStandardJSA {
            get {
                return ResourceManager.GetString("TitleCreateStandardJSA", resourceCulture);
            }
        }
                public static string TitleDatabasesDownloaded {
            get {
                return ResourceManager.GetString("TitleDatabasesDownloaded", resourceCulture);
            }
        }
                public static string TitleDeleteAccountConfirm {
            get {
                return ResourceManager.GetString("TitleDeleteAccountConfirm", resourceCulture);
            }
        }
                public static string TitleDeleteAllOfflineJSAs {
            get {
                return ResourceManager.GetString("TitleDeleteAllOfflineJSAs", resourceCulture);
            }
        }
                public static string TitleDeleteChemical {
            get {
                return ResourceManager.GetString("TitleDeleteChemical", resourceCulture);
            }
        }
                public static string TitleDeleteEmployee {
            get {
                return ResourceManager.GetString("TitleDeleteEmployee", resourceCulture);
            }
        }
                public static string TitleDeletePhoto {
            get {
                return ResourceManager.GetString("TitleDeletePhoto", resourceCulture);
            }
        }
                public static string TitleDeleteSuccessJSA {
            get {
                return ResourceManager.GetString("TitleDeleteSuccessJSA", resourceCulture);
            }
        }
                public static string TitleDeleteTask {
            get {
                return ResourceManager.GetString("TitleDeleteTask", resourceCulture);
            }
        }
                public static string TitleDeletedPhoto {
            get {
                return ResourceManager.GetString("TitleDeletedPhoto", resourceCulture);
            }
        }
                public static string TitleDownloadJSABank {
            get {
                return ResourceManager.GetString("TitleDownloadJSABank", resourceCulture);
            }
        }
                public static string TitleDownloadOfflineDatabases {
            get {
                return ResourceManager.GetString("TitleDownloadOfflineDatabases", resourceCulture);
            }
        }
                public static string TitleEmailRequestSent {
            get {
                return ResourceManager.GetString("TitleEmailRequestSent", resourceCulture);
            }
        }
                public static string TitleEmailSent {
            get {
                return ResourceManager.GetString("TitleEmailSent", resourceCulture);
            }
        }
                public static string TitleEmailsDontMatch {
            get {
                return ResourceManager.GetString("TitleEmailsDontMatch", resourceCulture);
            }
        }
                public static string TitleError {
            get {
                return ResourceManager.GetString("TitleError", resourceCulture);
            }
        }
                public static string TitleErrorDeleteSignature {
            get {
                return ResourceManager.GetString("TitleErrorDeleteSignature", resourceCulture);
            }
        }
                public static string TitleErrorDeleting {
            get {
                return ResourceManager.GetString("TitleErrorDeleting", resourceCulture);
            }
        }
                public static string TitleErrorDownloading {
            get {
                return ResourceManager.GetString("TitleErrorDownloading", resourceCulture);
            }
        }
                public static string TitleErrorGeneratePDF {
            get {
                return ResourceManager.GetString("TitleErrorGeneratePDF", resourceCulture);
            }
        }
                public static string TitleErrorSaveSignature {
            get {
                return ResourceManager.GetString("TitleErrorSaveSignature", resourceCulture);
            }
        }
                public static string TitleErrorSaving {
            get {
                return ResourceManager.GetString("TitleErrorSaving", resourceCulture);
            }
        }
                public static string TitleErrorSavingControl {
            get {
                return ResourceManager.GetString("TitleErrorSavingControl", resourceCulture);
            }
        }
                public static string TitleErrorSavingHazard {
            get {
                return ResourceManager.GetString("TitleErrorSavingHazard", resourceCulture);
            }
        }
                public static string TitleErrorSavingPhoto {
            get {
                return ResourceManager.GetString("TitleErrorSavingPhoto", resourceCulture);
            }
        }
                public static string TitleErrorUpdatingControl {
            get {
                return ResourceManager.GetString("TitleErrorUpdatingControl", resourceCulture);
            }
        }
                public static string TitleErrorUpdatingHazard {
            get {
                return ResourceManager.GetString("TitleErrorUpdatingHazard", resourceCulture);
            }
        }
                public static string TitleExpiredAccount {
            get {
                return ResourceManager.GetString("TitleExpiredAccount", resourceCulture);
            }
        }
                public static string TitleGoOffline {
            get {
                return ResourceManager.GetString("TitleGoOffline", resourceCulture);
            }
        }
                public static string TitleInvalid {
            get {
                return ResourceManager.GetString("TitleInvalid", resourceCulture);
            }
        }
                public static string TitleInvalidAccessCode {
            get {
                return ResourceManager.GetString("TitleInvalidAccessCode", resourceCulture);
            }
        }
                public static string TitleInvalidConfirmEmail {
            get {
                return ResourceManager.GetString("TitleInvalidConfirmEmail", resourceCulture);
            }
        }
                public static string TitleInvalidEmail {
            get {
                return ResourceManager.GetString("TitleInvalidEmail", resourceCulture);
            }
        }
                public static string TitleLoginSuccess {
            get {
                return ResourceManager.GetString("TitleLoginSuccess", resourceCulture);
            }
        }
                public static string TitleMissingCompany {
            get {
                return ResourceManager.GetString("TitleMissingCompany", resourceCulture);
            }
        }
                public static string TitleMissingEmail {
            get {
                return ResourceManager.GetString("TitleMissingEmail", resourceCulture);
            }
        }
                public static string TitleMissingFirstName {
            get {
                return ResourceManager.GetString("TitleMissingFirstName", resourceCulture);
            }
        }
                public static string TitleMissingInformation {
            get {
                return ResourceManager.GetString("TitleMissingInformation", resourceCulture);
            }
        }
                public static string TitleMissingLastName {
            get {
                return ResourceManager.GetString("TitleMissingLastName", resourceCulture);
            }
        }
                public static string TitleMoveDownTask {
            get {
                return ResourceManager.GetString("TitleMoveDownTask", resourceCulture);
            }
        }
                public static string TitleMoveTask {
            get {
                return ResourceManager.GetString("TitleMoveTask", resourceCulture);
            }
        }
                public static string TitleNotification {
            get {
                return ResourceManager.GetString("TitleNotification", resourceCulture);
            }
        }
                public static string TitlePreviewPDF {
            get {
                return ResourceManager.GetString("TitlePreviewPDF", resourceCulture);
            }
        }
                public static string TitleProblemCloningJSA {
            get {
                return ResourceManager.GetString("TitleProblemCloningJSA", resourceCulture);
            }
        }
                public static string TitleProblemDeletingJSA {
            get {
                return ResourceManager.GetString("TitleProblemDeletingJSA", resourceCulture);
            }
        }
                public static string TitleRequiredAccessCode {
            get {
                return ResourceManager.GetString("TitleRequiredAccessCode", resourceCulture);
            }
        }
                public static string TitleRequiredEmailUsername {
            get {
                return ResourceManager.GetString("TitleRequiredEmailUsername", resourceCulture);
            }
        }
                public static string TitleRequiredPassword {
            get {
                return ResourceManager.GetString("TitleRequiredPassword", resourceCulture);
            }
        }
                public static string TitleSaveJSA {
            get {
                return ResourceManager.GetString("TitleSaveJSA", resourceCulture);
            }
        }
                public static string TitleSaveSignature {
            get {
                return ResourceManager.GetString("TitleSaveSignature", resourceCulture);
            }
        }
                public static string TitleSaveUser {
            get {
                return ResourceManager.GetString("TitleSaveUser", resourceCulture);
            }
        }
                public static string TitleSuccessDeleteSignature {
            get {
                return ResourceManager.GetString("TitleSuccessDeleteSignature", resourceCulture);
            }
        }
                public static string TitleSuccessSavedControl {
            get {
                return ResourceManager.GetString("TitleSuccessSavedControl", resourceCulture);
            }
        }
                public static string TitleSuccessSavedHazard {
            get {
                return ResourceManager.GetString("TitleSuccessSavedHazard", resourceCulture);
            }
        }
                public static string TitleSyncComplete {
            get {
                return ResourceManager.GetString("TitleSyncComplete", resourceCulture);
            }
        }
                public static string TitleUploadFailed {
            get {
                return ResourceManager.GetString("TitleUploadFailed", resourceCulture);
            }
        }
                public static string TitleUploadPhoto {
            get {
                return ResourceManager.GetString("TitleUploadPhoto", resourceCulture);
            }
        }
                public static string TitleUserSaved {
            get {
                return ResourceManager.GetString("TitleUserSaved", resourceCulture);
            }
        }
                public static string TtileDeleteJSA {
            get {
                return ResourceManager.GetString("TtileDeleteJSA", resourceCulture);
            }
        }
                public static string TxtAddress1 {
            get {
                return ResourceManager.GetString("TxtAddress1", resourceCulture);
            }
        }
                public static string TxtAddress2 {
            get {
                return ResourceManager.GetString("TxtAddress2", resourceCulture);
            }
        }
                public static string TxtCity {
            get {
                return ResourceManager.GetString("TxtCity", resourceCulture);
            }
        }
                public static string TxtCompany {
            get {
                return ResourceManager.GetString("TxtCompany", resourceCulture);
            }
        }
                public static string TxtConfirmEmail {
            get {
                return ResourceManager.GetString("TxtConfirmEmail", resourceCulture);
            }
        }
                public static string TxtDescription {
            get {
                return ResourceManager.GetString("TxtDescription", resourceCulture);
            }
        }
                public static string TxtDivision {
            get {
                return ResourceManager.GetString("TxtDivision", resourceCulture);
            }
        }
                public static string TxtEmail {
            get {
                return ResourceManager.GetString("TxtEmail", resourceCulture);
            }
        }
                public static string TxtEmailCC1 {
            get {
                return ResourceManager.GetString("TxtEmailCC1", resourceCulture);
            }
        }
                public static string TxtEmailCC2 {
            get {
                return ResourceManager.GetString("TxtEmailCC2", resourceCulture);
            }
        }
                public static string TxtEmailCC3 {
            get {
                return ResourceManager.GetString("TxtEmailCC3", resourceCulture);
            }
        }
                public static string TxtEmailTo {
            get {
                return ResourceManager.GetString("TxtEmailTo", resourceCulture);
            }
        }
                public static string TxtFirstName {
            get {
                return ResourceManager.GetString("TxtFirstName", resourceCulture);
            }
        }
                public static string TxtJSAName {
            get {
                return ResourceManager.GetString("TxtJSAName", resourceCulture);
            }
        }
                public static string TxtLastName {
            get {
                return ResourceManager.GetString("TxtLastName", resourceCulture);
            }
        }
                public static string TxtLocationDescription {
            get {
                return ResourceManager.GetString("TxtLocationDescription", resourceCulture);
            }
        }
                public static string TxtNewControl {
            get {
                return ResourceManager.GetString("TxtNewControl", resourceCulture);
            }
        }
                public static string TxtNewHazard {
            get {
                return ResourceManager.GetString("TxtNewHazard", resourceCulture);
            }
        }
                public static string TxtNotes {
            get {
                return ResourceManager.GetString("TxtNotes", resourceCulture);
            }
        }
                public static string TxtPhone {
            get {
                return ResourceManager.GetString("TxtPhone", resourceCulture);
            }
        }
                public static string TxtProject {
            get {
                return ResourceManager.GetString("TxtProject", resourceCulture);
            }
        }
                public static string TxtRefNo {
            get {
                return ResourceManager.GetString("TxtRefNo", resourceCulture);
            }
        }
                public static string TxtSearchMyJSAs {
            get {
                return ResourceManager.GetString("TxtSearchMyJSAs", resourceCulture);
            }
        }
                public static string TxtUserSearch {
            get {
                return ResourceManager.GetString("TxtUserSearch", resourceCulture);
            }
        }
                public static string TxtZipCode {
            get {
                return ResourceManager.GetString("TxtZipCode", resourceCulture);
            }
        }
                public static string ValidateEmaiAddress {
            get {
                return ResourceManager.GetString("ValidateEmaiAddress", resourceCulture);
            }
        }
                public static string ValidateEmaiCC1 {
            get {
                return ResourceManager.GetString("ValidateEmaiCC1", resourceCulture);
            }
        }
                public static string ValidateEmaiCC2 {
            get {
                return ResourceManager.GetString("ValidateEmaiCC2", resourceCulture);
            }
        }
                public static string ValidateEmaiCC3 {
            get {
                return ResourceManager.GetString("ValidateEmaiCC3", resourceCulture);
            }
        }
                public static string ValidateFormatReport {
            get {
                return ResourceManager.GetString("ValidateFormatReport", resourceCulture);
            }
        }
    }
}
