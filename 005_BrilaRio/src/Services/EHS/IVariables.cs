using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrilaRio.Services.EHS
{
    /// <summary>
    /// The launcher's own settings: the header its pages show.
    /// </summary>
    public interface IVariables
    {
        Task<View> GetHeaderAsync();
    }
}
