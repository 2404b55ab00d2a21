/*
 * Route names for adding, fetching and updating user setups.
 */
namespace AppSetupApi.Usersetups
{
	public class UserSetupsEndPoint
	{
		public const string AddNewUser = "AddNewUser";
		public const string GetUser = "GetUser";
		public const string UpdateUserSetups = "UpdateUserSetups";
	}
}
