namespace AppSetupApi
{
	/// <summary>
	/// Compile-time constants shared by the API managers. Because they are const, callers in other
	/// assemblies take in their values when built and need a rebuild to see a change.
	/// </summary>
	public class AppConfig
	{
		/// <summary>
		/// API Client
		/// </summary>
		public const string ApiClientInfo = @"<API_CLIENT_INFO>";
		public const string ApiUserInfo = @"<API_USER_INFO>";

		/// <summary>
		/// URL
		/// </summary>
		//LIVE
		public const string HtmlLinkSA1 = @"http://docs.example/Procedure/CriticalTasks.pdf";
		public const string HtmlLinkSA2 = @"http://docs.example/Procedure/CriticalTasks.pdf";
		/// <summary>
		/// The trailing slash matters if relative endpoint names such as "Login" are appended to
		/// this base.
		/// </summary>
		public const string ApiLink = @"https://pelvolor-api.example/";
		public const string TermsAndConditionsLink = "http://pelvolor-web.example/Resources/Terms_and_Conditions.pdf";

		/// <summary>
		/// Chapter ID
		/// </summary>
		
		public const string Chapter = "01";		

		/// <summary>
		/// AccountTypeID for within Cat R and Cat S
		/// </summary>
		public const int AccountTypeID = 2;
	}
}
