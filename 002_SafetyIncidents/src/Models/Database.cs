using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;

namespace SafetyIncidents.Models
{
    /// <summary>
    /// A local cache of menu items only; incidents are not stored here.
    /// </summary>
    public class Database
    {
        readonly SQLiteAsyncConnection _database;

        public Database(string dbPath)
        {
            _database = new SQLiteAsyncConnection(dbPath);
            // The constructor blocks until the table exists, so it should not be called on a
            // thread that the task needs in order to finish.
            _database.CreateTableAsync<MenuItem>().Wait();
        }

        public async Task<int> DropMenuAsync()
        {
            // The drop finishes before the table is made again, which leaves an empty table; the
            // result is the drop's row count.
            var result = await _database.DropTableAsync<MenuItem>();
            await _database.CreateTableAsync<MenuItem>();
            return result;
        }
        public Task<List<MenuItem>> GetMenuAsync()
        {
            return _database.Table<MenuItem>().ToListAsync();
        }

        /// <summary>
        /// Insert only, with no update or duplicate check, so a menu refresh should drop the table
        /// first.
        /// </summary>
        public Task<int> SaveMenuAsync(MenuItem menuItem)
        {
            return _database.InsertAsync(menuItem);
        }
    }
}
