using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;

namespace SafetyTraining.Models
{
    /// <summary>
    /// Opens its own connection, apart from the shared one in SqliteDatabase, and manages only the
    /// menu table.
    /// </summary>
    public class Database
    {
        private readonly SQLiteAsyncConnection _database;

        public Database(string dbPath)
        {
            _database = new SQLiteAsyncConnection(dbPath);
            _database.CreateTableAsync<MenuItem>().Wait();
        }

        /// <summary>
        /// Gets rid of everything in the menu table
        /// and re-creates it with an empty table
        /// </summary>
        public Task<int> DropMenuAsync()
        {
            // The drop is started but not awaited; the fixed delay lets it run first before the
            // table is created again, and the returned task is the drop's.
            var opResult = _database.DropTableAsync<MenuItem>();
            Task.Delay(250).Wait();

            _database.CreateTableAsync<MenuItem>().Wait();

            return opResult;
        }

        public Task<List<MenuItem>> GetMenuAsync()
        {
            var menuItems = _database.Table<MenuItem>().ToListAsync();
            return menuItems;
        }

        public Task<int> SaveMenuAsync(MenuItem _menuItem) //Save item to local database
        {
            return _database.InsertAsync(_menuItem);
        }
    }
}
