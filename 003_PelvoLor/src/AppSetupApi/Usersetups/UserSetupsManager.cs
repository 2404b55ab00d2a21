/*
 * Adds, fetches and updates user records through ServiceManager, returning each call's
 * ResultStatus as it is received. AddNewUser and UpdateUserSetups POST their object and get an int
 * back, while GetUser reads one user by GET.
 */
using System;
using System.Threading.Tasks;
using AppSetupApi.Usersetups;
using PelvoLor.Helpers;
using PelvoLor.Models;
using Sri.Xamarin.Service;

namespace AppSetupApi.Usersetups
{
	public class UserSetupsManager
	{
		/// <summary>
		/// Add new user in the registration
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		public async static Task<ResultStatus<int>> AddNewUser(NewRegistration parameter)
		{
			var result = await ServiceManager.PostAsyncResultStatus<int>(UserSetupsEndPoint.AddNewUser, parameter);
			return result;
		}

		public async static Task<ResultStatus<User>> GetUser(string id)
		{
			// The ID goes into the route after a slash, so "42" requests GetUser/42.
			var result = await ServiceManager.GetAsyncResultStatus<User>($"{UserSetupsEndPoint.GetUser}/{id}");
			return result;
		}

		public async static Task<ResultStatus<int>> UpdateUserSetups(User parameter)
		{
			var result = await ServiceManager.PostAsyncResultStatus<int>(UserSetupsEndPoint.UpdateUserSetups, parameter);
			return result;
		}
	}
}
