/*
 * Adds nothing beyond BaseViewModel's busy flag, title and page lifecycle commands.
 */
namespace PelvoLor.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        public LoginViewModel()
        {
        }
    }
}
