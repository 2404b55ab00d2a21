using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;

namespace PelbeLor.Models
{
    /// <summary>
    /// The app's local SQLite database (file ssdb): the menu the server last sent.
    /// </summary>
    public class Database
    {
        readonly SQLiteAsyncConnection _database;

        public Database(string dbPath)
        {
            _database = new SQLiteAsyncConnection(dbPath, Constants.Flags);
            _database.CreateTableAsync<MenuItem>().Wait();
        }

        public Task<List<MenuItem>> GetMenuAsync()
        {
            return _database.Table<MenuItem>().ToListAsync();
        }

        /// <summary>
        /// Empties the menu: the table is dropped and made again.
        /// </summary>
        public async Task<int> DropMenuAsync()
        {
            var result = await _database.DropTableAsync<MenuItem>();
            await _database.CreateTableAsync<MenuItem>();
            return result;
        }

        public Task<int> SaveMenuAsync(MenuItem menuItem)
        {
            return _database.InsertAsync(menuItem);
        }
    }
}
