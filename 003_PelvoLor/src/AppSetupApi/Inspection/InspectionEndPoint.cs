/*
 * Relative route names for inspection calls. The three that end in a slash are prefixes that
 * InspectionManager completes by appending keys or user IDs.
 */
namespace AppSetupApi.Inspection
{
	public class InspectionEndPoint
	{
		public const string AddNewInspection = "AddNewInspection";
		public const string UpdateInspection = "UpdateInspection";
		public const string InspectionList = "InspectionList";
		public const string InspectionDetail = "InspectionDetail/";
		public const string InspectionDetails = "InspectionDetails/";
		public const string GenerateReport = "GenerateReport/";
		public const string AddNewCoachingOpp = "AddNewCoachingOpp";
	}
}
