using System;
using System.Threading.Tasks;
using PelvoLor.Helpers;
using PelvoLor.Models;
using Sri.Xamarin.Service;

namespace AppSetupApi.Activator
{
	/// <summary>
	/// Thin wrappers that post sign-in and sign-up payloads through ServiceManager and hand back
	/// its ResultStatus as returned.
	/// </summary>
	public class ActivatorManager
	{
		/// <summary>
		/// Performs login to page Login Page
		/// </summary>
		/// <param name="Parameters"></param>
		/// <returns>Login Model in the Data field</returns>
		public async static Task<ResultStatus<LoginModel>> Login(LoginParameters Parameters)
		{
			// The result is passed through unchanged, so callers must check its status before
			// reading Data.
			var result = await ServiceManager.PostAsyncResultStatus<LoginModel>(ActivatorEndPoint.Login,Parameters);
			return result;
		}

		/// <summary>
		/// Registers a new user
		/// </summary>
		/// <param name="Parameters"></param>
		/// <returns>Result value in the Data field</returns>
		public async static Task<ResultStatus<int>> Registration(NewRegistration Parameters)
		{
			// Posts to the same kind of path as UserSetupsManager.AddNewUser but under a different
			// endpoint name.
			var result = await ServiceManager.PostAsyncResultStatus<int>(ActivatorEndPoint.Registration, Parameters);
			return result;
		}
	}
}
