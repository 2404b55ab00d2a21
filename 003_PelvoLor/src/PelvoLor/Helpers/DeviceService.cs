/*
 * Implements IDevice, which declares no members, so this class adds no behaviour.
 */
namespace PelvoLor.Helpers
{
    public class DeviceService : IDevice
    {
    }
}
