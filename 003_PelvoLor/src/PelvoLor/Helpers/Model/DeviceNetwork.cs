/*
 * App-wide flag for network connectivity, held in one static property.
 */
namespace PelvoLor.Helpers.Model
{
	public class DeviceNetwork
	{
		public static bool IsConnectedToNetwork { get; set; }
	}
}
