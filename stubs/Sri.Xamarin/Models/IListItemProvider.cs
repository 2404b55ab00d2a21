// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): source of a drop-down list's entries,
// with the parameters its request is sent with.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sri.Xamarin.Models
{
    public interface IListItemProvider
    {
        Dictionary<string, string> Parameters { get; }

        Task<List<DropDownListItem>> GetAll();
    }
}
