/*
 * Fetches lookup lists for dropdowns from the service with GET requests, one static method per
 * list. Each method builds a relative route from a DropdownEndPoint constant and awaits
 * ServiceManager.GetAsyncResultStatus, typed to a list of that lookup's model. It then returns the
 * ResultStatus wrapper unchanged, so callers check its status and read the list from it. No state
 * is kept between calls, so they can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelvoLor.Models;
using Sri.Xamarin.Service;

namespace AppSetupApi.Dropdown 
{
	public class DropdownManager 
	{

		public async static Task<ResultStatus<List<State>>> State()
		{
			var result = await ServiceManager.GetAsyncResultStatus<List<State>>(DropdownEndPoint.State);
			return result;
		}

		/// <summary>
		/// The company ID is joined in as text after a slash, so an ID of "7" requests Region/7.
		/// </summary>
		public async static Task<ResultStatus<List<Region>>> Region(string CompanyID)
		{
			var result = await ServiceManager.GetAsyncResultStatus<List<Region>>(DropdownEndPoint.Region+"/"+ CompanyID);
			return result;
		}

		/// <summary>
		/// This uses the same route shape as Region, built by interpolation; for example, "7" gives
		/// JobDescription/7.
		/// </summary>
		public async static Task<ResultStatus<List<JobDescription>>> JobDescription(string CompanyID)
		{
			var result = await ServiceManager.GetAsyncResultStatus<List<JobDescription>>($"{DropdownEndPoint.JobDescription}/{CompanyID}");
			return result;
		}

		public async static Task<ResultStatus<List<ActivityLevel>>> ActivityLevel(string CompanyID)
		{
			var result = await ServiceManager.GetAsyncResultStatus<List<ActivityLevel>>($"{DropdownEndPoint.ActivityLevel}/{CompanyID}");
			return result;
		}

		/// <summary>
		/// Company and CompanyEmp both deserialize into a list of Company but call different
		/// routes, so the two lists can differ.
		/// </summary>
		public async static Task <ResultStatus<List<Company>>> Company()
		{
			var result = await ServiceManager.GetAsyncResultStatus<List<Company>>(DropdownEndPoint.Company);
			return result;
		}

		public async static Task<ResultStatus<List<Company>>> CompanyEmp()
		{
			var result = await ServiceManager.GetAsyncResultStatus<List<Company>>(DropdownEndPoint.CompanyEmp);
			return result;
		}

		public async static Task<ResultStatus<List<CAPA>>> CAPA()
		{
			var result = await ServiceManager.GetAsyncResultStatus<List<CAPA>>(DropdownEndPoint.CAPA);
			return result;
		}

		public async static Task<ResultStatus<List<UnsafeActs>>> UnsafeActs()
		{
			var result = await ServiceManager.GetAsyncResultStatus<List<UnsafeActs>>(DropdownEndPoint.UnsafeActs);
			return result;
		}

		public async static Task<ResultStatus<List<CAPATypes>>> CAPATypes()
		{
			var result = await ServiceManager.GetAsyncResultStatus<List<CAPATypes>>(DropdownEndPoint.CAPATypes);
			return result;
		}

		public async static Task<ResultStatus<List<Location>>> Location()
		{
			var result = await ServiceManager.GetAsyncResultStatus<List<Location>>(DropdownEndPoint.Location);
			return result;
		}

		public async static Task<ResultStatus<List<Countries>>> Countries()
		{
			var result = await ServiceManager.GetAsyncResultStatus<List<Countries>>(DropdownEndPoint.Countries);
			return result;
		}

		public async static Task<ResultStatus<List<RestructuredActivity>>> RestructuredActivity()
		{
			var result = await ServiceManager.GetAsyncResultStatus<List<RestructuredActivity>>(DropdownEndPoint.RestructuredActivity);
			return result;
		}
	}
}
