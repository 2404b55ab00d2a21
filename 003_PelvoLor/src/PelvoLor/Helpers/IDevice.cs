namespace PelvoLor.Helpers
{
    /// <summary>
    /// The device service DependencyRegistrar registers with SriGlobal.
    /// </summary>
    public interface IDevice
    {
    }
}
