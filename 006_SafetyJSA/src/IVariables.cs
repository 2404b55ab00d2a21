/*
 * Declares the settings contract the JSA module reads: device and language checks, the signed-in
 * user's ids, login and token strings, document and approval options, CC addresses, and photo and
 * account flags. It also declares the login and logout entry points.
 */
using SafetyJSA.Models;

namespace SafetyJSA
{
	public interface IVariables
	{
		bool IsTablet();
		bool IsSpanish();
		/// <summary>
		/// IsValvoToEHS and SelectedApp are read-only here, while every property below them can be
		/// set.
		/// </summary>
		bool IsValvoToEHS { get; }
		int SelectedApp { get; }
		string JobStat { get; set; }
		int Auth { get; set; }
		int JSAUserId { get; set; }
		int AccountID { get; set; }
		string UUID { get; set; }
		string UsersLogin { get; set; }
		string PassCode { get; set; }
		string UsersEmail { get; set; }
		int AddHazards { get; set; }
		int AddControls { get; set; }
		string DocTitle { get; set; }
		string RequireApprovals { get; set; }
		string ApprovalLevel { get; set; }
		string EmailCC1 { get; set; }
		string EmailCC2 { get; set; }
		string EmailCC3 { get; set; }
		string UsersFullName { get; set; }
		string AccessToken { get; set; }
		string RefreshToken { get; set; }
		string OnlineStatus { get; set; }
		bool AutoCropPhotos { get; set; }
		bool EditDescriptionAfterAutoCrop { get; set; }
		bool IsFreeAccount { get; set; }
		bool IsPaidAccountAndIsOnline { get; set; }
		string SessionToken { get; set; }
		void LoadVariablesAfterSuccessfulLogin(JSAUser user, string sessionToken);
		void Logout();
	}
}
