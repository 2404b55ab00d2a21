/*
 * Gathers the user-setup and inspection route names into one class by aliasing the constants in
 * UserSetupsEndPoint and InspectionEndPoint, so each alias always equals its source value. Not
 * every inspection route is aliased; InspectionDetails has no entry here.
 */
using AppSetupApi.Usersetups;
using AppSetupApi.Inspection;

namespace AppSetupApi
{
	public class EndPoint
	{
		//user Setups

		public const string AddNewUser = AppSetupApi.Usersetups.UserSetupsEndPoint.AddNewUser;
		public const string GetUser = AppSetupApi.Usersetups.UserSetupsEndPoint.GetUser;
		public const string UpdateUserSetups = AppSetupApi.Usersetups.UserSetupsEndPoint.UpdateUserSetups;

		//Inspections

		public const string AddNewInspection = AppSetupApi.Inspection.InspectionEndPoint.AddNewInspection;
		public const string UpdateInspection = AppSetupApi.Inspection.InspectionEndPoint.UpdateInspection;
		public const string InspectionList = AppSetupApi.Inspection.InspectionEndPoint.InspectionList;
		/// <summary>
		/// This keeps the trailing slash of its source, so callers append the detail key directly.
		/// </summary>
		public const string InspectionDetail = AppSetupApi.Inspection.InspectionEndPoint.InspectionDetail;
		public const string GenerateReport = AppSetupApi.Inspection.InspectionEndPoint.GenerateReport;
		public const string AddNewCoachingOpp = AppSetupApi.Inspection.InspectionEndPoint.AddNewCoachingOpp;
	}
}
