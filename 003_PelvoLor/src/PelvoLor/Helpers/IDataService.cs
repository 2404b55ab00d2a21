namespace PelvoLor.Helpers
{
    /// <summary>
    /// The data service DependencyRegistrar registers with SriGlobal.
    /// </summary>
    public interface IDataService
    {
    }
}
