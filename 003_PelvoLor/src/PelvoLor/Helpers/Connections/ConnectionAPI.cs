/*
 * Implements IConnection, which declares no members, so this class adds no behaviour.
 */
namespace PelvoLor.Helpers.Connections
{
    public class ConnectionAPI : IConnection
    {
    }
}
