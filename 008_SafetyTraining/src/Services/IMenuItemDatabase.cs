using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyTraining.Models;

namespace SafetyTraining.Services
{
    /// <summary>
    /// The stored copy of the server's flyout menu.
    /// </summary>
    public interface IMenuItemDatabase
    {
        Task DeleteAllMenuItems();
        Task<List<MenuItem>> GetAllMenuItems();
        Task<int> Save(MenuItem _menuItem);
    }
}
