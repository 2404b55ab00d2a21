/*
 * Wraps one async SQLite connection. The constructor opens the file and ensures the menu table
 * exists. Callers can then read, insert or reset menu rows, load whole tables of any mapped type,
 * filter a table by company, or run raw SQL into ddlItem rows.
 */
using System.Collections.Generic;
using SQLite;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using System.Linq;
using Xamarin.Forms;

namespace PelvoLor.Models
{
    public class menu
    {
        public string t { get; set; }
        public string a { get; set; }
        public int au { get; set; }
        public int o { get; set; }
        public int oo { get; set; }
    }

    public class Database
    {
        readonly SQLiteAsyncConnection _database;

        public Database(string dbPath)
        {
            // The true argument is sqlite-net's storeDateTimeAsTicks flag, so DateTime columns are
            // stored as tick counts.
            _database = new SQLiteAsyncConnection(dbPath, true);
            // Blocks until the menu table is created, so it exists before any other method here
            // touches it.
            _database.CreateTableAsync<menu>().Wait();
        }

        public Task<List<ddlItem>> ExecuteDDLItemListQuery(string query)
        {
            return _database.QueryAsync<ddlItem>(query);
        }

        public Task<int> DropMenuAsync()
        {
            // Starts the drop, blocks the calling thread for 250 ms, then recreates the table
            // synchronously. The caller gets the drop's task and its row count.
            var result = _database.DropTableAsync<menu>();
            Task.Delay(250).Wait();
            _database.CreateTableAsync<menu>().Wait();
            return result;
        }

        public Task<List<menu>> GetMenuAsync()
        {
            return _database.Table<menu>().ToListAsync();
        }

        public Task<int> SaveMenuAsync(menu _menuItem)
        {
            return _database.InsertAsync(_menuItem);
        }

        public Task<List<T>> GetItemsAsync<T>() where T : new()
        {
            return _database.Table<T>().ToListAsync();
        }

        /// <summary>
        /// The rows of one company, matched on the table's CompanyID column.
        /// </summary>
        public async Task<List<T>> GetItemsAsync<T>(object CompanyID) where T : new()
        {
            // The table name comes from T's mapping, so a table renamed by attribute is still
            // found. The company value is passed as a bound parameter, and the table must have a
            // CompanyID column.
            var map = await _database.GetMappingAsync<T>();
            return await _database.QueryAsync<T>("SELECT * FROM [" + map.TableName + "] WHERE CompanyID = ?", CompanyID);
        }
    }
}
