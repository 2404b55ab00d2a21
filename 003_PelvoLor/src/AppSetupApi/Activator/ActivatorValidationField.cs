/*
 * Named string constants for the email and password fields and for failed, success and valid
 * outcomes.
 */
using System;
using Sri.Xamarin.Common;

namespace AppSetupApi.Activator
{
	public class ActivatorValidationField
	{
		public const string Email = "Email";
		public const string Password = "Password";
		public const string Failed = "Failed";
		public const string Success = "Success";
		public const string Valid = "Valid";
	}
}
