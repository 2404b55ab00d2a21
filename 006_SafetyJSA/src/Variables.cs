/*
 * Keeps login, account and option settings as properties backed by device key-value Preferences,
 * with the passcode and tokens held in SecureStorage instead. LoadVariablesAfterSuccessfulLogin
 * copies a logged-in user's fields into these properties, and Logout writes them back to
 * signed-out values. IsTablet picks which UUID is stored. Every property reads or writes storage
 * directly, so values survive restarts and each instance shares the same stored state.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration;

namespace SafetyJSA
{
	public class Variables : IVariables
	{
		private const string _AccountId = "AccountID";
		private const string _JSAUserId = "JSAUserid";
		/// <summary>
		/// Besides naming the job status key, this value "online" is also the default and the
		/// expected value of OnlineStatus.
		/// </summary>
		private const string _JobStat = "online";
		private const string _UuId = "uuid";
		private const string _UsersLogin = "UsersLogin";
		private const string _PassCode = "PassCode";
		private const string _UsersEmail = "UsersEmail";
		private const string _UsersFullName = "UsersFullName";
		private const string _Auth = "Auth";
		private const string _AddHazards = "AddHazards";
		private const string _AddControls = "AddControls";
		private const string _DocTitle = "DocTitle";
		private const string _RequireApprovals = "RequireApprovals";
		private const string _ApprovalLevel = "ApprovalLevel";
		private const string _AccessToken = "AccessToken";
		private const string _RefreshToken = "RefreshToken";
		private const string _OnlineStatus = "OnlineStatus";
		private const string _EmailCCOne = "emailCCOne";
		private const string _EmailCCTwo = "emailCCTwo";
		private const string _EmailCCThree = "emailCCThree";

		/// <summary>
		/// Static, so it is computed once when the type is first used: "V " plus the tracked app
		/// version, or "V 1.0" when that version is blank.
		/// </summary>
		public static string AppVersion = "V " + (!string.IsNullOrWhiteSpace(VersionTracking.CurrentVersion) ? VersionTracking.CurrentVersion : "1.0");

		private const string _AutoCropPhotos = "AutoCropPhotos";
		private const string _EditDescriptionAfterAutoCrop = "EditDescriptionAfterAutoCrop";
		private const string _IsFreeAccount = "IsFreeAccount";
		private const string _SessionToken = "SessionToken";

		public bool IsTablet()
		{
			var devicetype = DeviceInfo.Idiom.ToString();
			var plattype = DeviceInfo.Platform.ToString();
			var deviceDisplay = DeviceDisplay.MainDisplayInfo;

			switch (plattype)
			{
				case "ipad":
					return true;

				case "android":

					var devtype = false;

					if (devicetype.ToLower() == "tablet")
					{
						devtype = true;
					}


					return devtype;

				default:
					// Converts the smaller screen side from pixels to density-independent units
					// and calls 460 or more a tablet; for example, 1080x1920 pixels at density 3
					// gives 360x640, so 360 returns false.
					return Math.Min(deviceDisplay.Height / deviceDisplay.Density, deviceDisplay.Width / deviceDisplay.Density) >= 460;
			}
		}

		public bool IsSpanish()
		{
			// True only when the platform is known and a stored language preference exists and
			// equals the Spanish enum name; no stored preference means false.
			if (DeviceInfo.Platform != DevicePlatform.Unknown &&
				Preferences.Get("UserPreferedLanguage", null) != null)
			{
				if (Preferences.Get("UserPreferedLanguage", null) == Models.Languages.es.ToString())
				{
					return true;
				}
			}
			return false;
		}


		public bool IsValvoToEHS => false;

		public int SelectedApp => 0;

		public string JobStat
		{
			get { return Preferences.Get(_JobStat,""); }
			set { Preferences.Set(_JobStat, value); }
		}

		public int Auth
		{
			get { return Preferences.Get(_Auth, 0); }
			set { Preferences.Set(_Auth, value); }
		}

		public int JSAUserId
		{
			get { return Preferences.Get(_JSAUserId, 0); }
			set { Preferences.Set(_JSAUserId, value); }
		}

		public int AccountID
		{
			get { return Preferences.Get(_AccountId, 0); }
			set { Preferences.Set(_AccountId, value); }
		}

		public string UUID
		{
			get { return Preferences.Get(_UuId,""); }
			set { Preferences.Set(_UuId, value); }
		}

		public string UsersLogin
		{
			get { return Preferences.Get(_UsersLogin, ""); }
			set { Preferences.Set(_UsersLogin, value); }
		}

		public string PassCode
		{
			get { return GetSecure(_PassCode, ""); }
			set { SetSecure(_PassCode, value); }
		}

		/// <summary>
		/// Blocks on the async secure read. If secure storage has nothing but Preferences still
		/// holds the key, that plain value is copied into secure storage, and SetSecure then
		/// deletes the Preferences copy, so the next read finds it in secure storage only. A value
		/// still null gives the caller's default.
		/// </summary>
		private static string GetSecure(string key, string defaultValue)
		{
			var value = SecureStorage.GetAsync(key).GetAwaiter().GetResult();
			if (value == null && Preferences.ContainsKey(key))
			{
				value = Preferences.Get(key, defaultValue);
				SetSecure(key, value);
			}
			return value ?? defaultValue;
		}

		private static void SetSecure(string key, string value)
		{
			// Null deletes the secure entry, while an empty string is stored as a value; either
			// way any Preferences copy is removed so the key lives in one place.
			if (value == null)
				SecureStorage.Remove(key);
			else
				SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
			Preferences.Remove(key);
		}

		public string UsersEmail
		{
			get { return Preferences.Get(_UsersEmail, ""); }
			set { Preferences.Set(_UsersEmail, value); }
		}

		public int AddHazards
		{
			get { return Preferences.Get(_AddHazards, 0); }
			set { Preferences.Set(_AddHazards, value); }
		}

		public int AddControls
		{
			get { return Preferences.Get(_AddControls, 0); }
			set { Preferences.Set(_AddControls, value); }
		}

		public string DocTitle
		{
			get { return Preferences.Get(_DocTitle, "Job Safety Analysis"); }
			set { Preferences.Set(_DocTitle, value); }
		}

		public string RequireApprovals
		{
			get { return Preferences.Get(_RequireApprovals, "N"); }
			set { Preferences.Set(_RequireApprovals, value); }
		}

		public string ApprovalLevel
		{
			get { return Preferences.Get(_ApprovalLevel, "F"); }
			set { Preferences.Set(_ApprovalLevel, value); }
		}

        public string EmailCC1
        {
			get { return Preferences.Get(_EmailCCOne, ""); }
            set { Preferences.Set(_EmailCCOne, value); }
        }

        public string EmailCC2
        {
            get { return Preferences.Get(_EmailCCTwo, ""); }
            set { Preferences.Set(_EmailCCTwo, value); }
        }

        public string EmailCC3
        {
            get { return Preferences.Get(_EmailCCThree, ""); }
            set { Preferences.Set(_EmailCCThree, value); }
        }

        public string UsersFullName
		{
			get { return Preferences.Get(_UsersFullName, ""); }
			set { Preferences.Set(_UsersFullName, value); }
		}

		public string AccessToken
		{
			get { return GetSecure(_AccessToken, ""); }
			set { SetSecure(_AccessToken, value); }
		}

		public string RefreshToken
		{
			get { return GetSecure(_RefreshToken, ""); }
			set { SetSecure(_RefreshToken, value); }
		}

		public string OnlineStatus
		{
			// A missing key reads as "online", which IsPaidAccountAndIsOnline counts as online.
			get { return Preferences.Get(_OnlineStatus, _JobStat); }
			set { Preferences.Set(_OnlineStatus, value); }
		}

		public bool AutoCropPhotos
		{
			get { return Preferences.Get(_AutoCropPhotos, true); }
			set { Preferences.Set(_AutoCropPhotos, value); }
		}

		public bool EditDescriptionAfterAutoCrop
		{
			get { return Preferences.Get(_EditDescriptionAfterAutoCrop, true); }
			set { Preferences.Set(_EditDescriptionAfterAutoCrop, value); }
		}

		public bool IsFreeAccount
		{
			get { return Preferences.Get(_IsFreeAccount, true); }
			set { Preferences.Set(_IsFreeAccount, value); }
		}

		public bool IsPaidAccountAndIsOnline
		{
			get
			{
				// Reads storage directly: true only for a stored non-free account whose
				// OnlineStatus is exactly "online" or unset; any other status string gives false.
				if (Preferences.Get(_IsFreeAccount, true) == false
					&& Preferences.Get(_OnlineStatus, _JobStat) == _JobStat)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			set
			{
			}
		}

		public string SessionToken
		{
			// Default is null rather than empty, so a missing session token reads as null.
			get { return GetSecure(_SessionToken, null); }
			set { SetSecure(_SessionToken, value); }
		}

		public void LoadVariablesAfterSuccessfulLogin(SafetyJSA.Models.JSAUser user, string sessionToken)
		{
			this.Auth = 1;
			// int.Parse throws on a non-numeric id, and the .Value reads below throw if those
			// nullable flags are empty, which stops the rest of the copy part way.
			this.AccountID = int.Parse(user.AccountId);
			this.JSAUserId = int.Parse(user.JSAUserId);

			this.UUID = this.IsTablet() == true ? user.TabletUUID : user.UUID;

			this.UsersLogin = user.Username;
			this.PassCode = user.Password;
			this.UsersEmail = user.Email;
			this.UsersFullName = user.FirstName + " " + user.LastName;

			this.AddHazards = user.AllowAddHazards.Value;
			this.AddControls = user.AllowAddControls.Value;
			this.DocTitle = user.DocumentTitle;

			this.RequireApprovals = user.RequireApprovals;
			this.ApprovalLevel = user.ApprovalLevel;

			// Ids of 100000 or more mark a free account: 100000 gives true, 99999 gives false.
			if (this.AccountID >= 100000)
			{
				this.IsFreeAccount = true;
			}
			else
			{
				this.IsFreeAccount = false;
			}

			this.SessionToken = sessionToken;
		}

		public void Logout()
		{
			this.Auth = 0;

			// -1 and the "xxxxxx" UUID are the signed-out placeholder values.
			this.AccountID = -1;
			this.JSAUserId = 0;
			this.UUID = "xxxxxx";

			this.UsersLogin = string.Empty;
			this.PassCode = string.Empty;
			this.UsersEmail = string.Empty;
			this.UsersFullName = string.Empty;

			this.IsFreeAccount = true;

			// Empty strings keep secure entries for the two tokens, while null for SessionToken
			// removes its entry, so a later SessionToken read returns null.
			this.AccessToken = "";
			this.RefreshToken = "";
			this.SessionToken = null;
		}
	}
}
