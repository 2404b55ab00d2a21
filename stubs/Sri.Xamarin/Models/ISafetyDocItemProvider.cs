// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): source of safety documents.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sri.Xamarin.Models
{
    public interface ISafetyDocItemProvider
    {
        Task<List<SafetyDocItem>> GetAll();
    }
}
