/*
 * Local menu cache; SqliteDatabase empties it by dropping and recreating the MenuItem table.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyJSA.Models;

namespace SafetyJSA.Services
{
    public interface IMenuItemDatabase
    {
        Task<List<MenuItem>> GetAllMenuItems();
        Task DeleteAllMenuItems();
        Task<int> Save(MenuItem menuItem);
    }
}
