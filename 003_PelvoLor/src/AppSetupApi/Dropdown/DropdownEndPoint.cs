/*
 * Relative route names for the lookup lists that DropdownManager fetches with GET requests.
 * Region, JobDescription and ActivityLevel get a company ID appended after a slash, and the rest
 * are used as they are.
 */
namespace AppSetupApi.Dropdown
{
	public class DropdownEndPoint
	{
		public const string State = "State";
		public const string Region = "Region";
		public const string ActivityLevel = "ActivityLevel";
		public const string JobDescription = "JobDescription";
		public const string Company = "Company";
		public const string CompanyEmp = "CompanyEmp";
		public const string CAPA = "CAPA";
		public const string UnsafeActs = "UnsafeActs";
		public const string CAPATypes = "CAPATypes";
		public const string Location = "Location";

		public const string Countries = "Countries";
		public const string RestructuredActivity = "RestructuredActivity";
	}
}
