/*
 * Sends inspection and coaching data to the service and reads inspection records back. Each static
 * method makes one awaited call through ServiceManager and returns its ResultStatus unchanged.
 * Writes POST a ProcessObservation or Coaching body and get an int back. Reads use GET, with keys
 * appended to the slash-terminated routes from InspectionEndPoint.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelvoLor.Models;
using Sri.Xamarin.Service;

namespace AppSetupApi.Inspection
{
	public class InspectionManager
	{
		public async static Task<ResultStatus<int>> AddNewInspection(ProcessObservation parameter)
		{
			var result = await ServiceManager.PostAsyncResultStatus<int>(InspectionEndPoint.AddNewInspection, parameter);
			return result;
		}

		public async static Task<ResultStatus<int>> UpdateInspection(ProcessObservation parameter)
		{
			var result = await ServiceManager.PostAsyncResultStatus<int>(InspectionEndPoint.UpdateInspection, parameter);
			return result;
		}

		/// <summary>
		/// This posts the whole User as the request body rather than putting an ID in the route,
		/// and the list comes back typed as LoadMode.
		/// </summary>
		public async static Task<ResultStatus<LoadMode>> InspectionList(User user)
		{
			var result = await ServiceManager.PostAsyncResultStatus<LoadMode>(InspectionEndPoint.InspectionList, user);
			return result;
		}

		public async static Task<ResultStatus<ProcessObservation>> InspectionDetail(string loadMode)
		{
			var result = await ServiceManager.GetAsyncResultStatus<ProcessObservation>(InspectionEndPoint.InspectionDetail + loadMode);
			return result;
		}

		public async static Task<ResultStatus<ProcessObservation>> InspectionDetails(string loadMode, string userID)
		{
			// Builds InspectionDetails/{loadMode}/{userID}; for example, "12" and "u5" give
			// InspectionDetails/12/u5.
			var result = await ServiceManager.GetAsyncResultStatus<ProcessObservation>(InspectionEndPoint.InspectionDetails + loadMode + "/" + userID);
			return result;
		}

		public async static Task<ResultStatus<List<string>>> GenerateReport(string userID)
		{
			// GenerateReport/ already ends in a slash, so the user ID is appended directly; for
			// example, "u5" gives GenerateReport/u5.
			var result = await ServiceManager.GetAsyncResultStatus<List<string>>(InspectionEndPoint.GenerateReport+userID);
			return result;
		}

		public async static Task<ResultStatus<int>> AddNewCoachingOpp(Coaching parameter)
		{
			var result = await ServiceManager.PostAsyncResultStatus<int>(InspectionEndPoint.AddNewCoachingOpp, parameter);
			return result;
		}

	}
}
