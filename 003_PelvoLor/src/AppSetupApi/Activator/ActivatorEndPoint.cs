/*
 * Holds the relative route names that login and registration requests are posted to.
 */
using System;

namespace AppSetupApi.Activator
{
	public class ActivatorEndPoint
	{
		public const string Login = "Login";
		public const string Registration = "Registration";
	}
}
