using System.Windows.Input;

namespace SafetyScan.Services
{
    /// <summary>
    /// The Scan module's server calls; the launcher only registers it.
    /// </summary>
    public class RestService : IRestService
    {
        private readonly IVariables _Variables;
        private readonly ICommand _UnauthorizedCommand;

        public RestService(IVariables variables, ICommand unauthorized)
        {
            _Variables = variables;
            _UnauthorizedCommand = unauthorized;
        }
    }
}
