namespace PelvoLor.Helpers.Connections
{
    /// <summary>
    /// The connection service DependencyRegistrar registers with SriGlobal.
    /// </summary>
    public interface IConnection
    {
    }
}
