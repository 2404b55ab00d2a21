namespace PelvoLor.Models
{
    /// <summary>
    /// Payload of the setup API (AppSetupApi); it travels as JSON through ServiceManager.
    /// </summary>
    public class CAPA
    {
    }
}
