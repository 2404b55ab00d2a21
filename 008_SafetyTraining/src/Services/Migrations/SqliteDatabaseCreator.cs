/*
 * Creates and resets the local tables for menu items, event users and training events through
 * sqlite-net, which maps each model class to its table. Create makes all three in that order. Each
 * Recreate drops its table and creates it again empty, so every row it held is lost.
 */
using SQLite;
using System.Threading.Tasks;
using SafetyTraining.Models;

namespace SafetyTraining.Services.Migrations
{
    public class SqliteDatabaseCreator
    {
        private readonly SQLiteAsyncConnection _Connection;

        public SqliteDatabaseCreator(SQLiteAsyncConnection connection)
        {
            _Connection = connection;
        }

        public async Task Create()
        {
            await CreateMenuItemTable();
            await CreateEventUsersTable();
            await CreateTrainingEventsTable();
        }

        public Task CreateMenuItemTable()
        {
            // CreateTableAsync creates the table when it is missing and otherwise keeps the
            // existing rows.
            return _Connection.CreateTableAsync<MenuItem>();
        }

        public async Task RecreateMenuItemTable()
        {
            await _Connection.DropTableAsync<MenuItem>();
            await CreateMenuItemTable();
        }

        public Task CreateEventUsersTable()
        {
            return _Connection.CreateTableAsync<EventUser>();
        }

        public async Task RecreateEventUsersTable()
        {
            await _Connection.DropTableAsync<EventUser>();
            await CreateEventUsersTable();
        }

        public Task CreateTrainingEventsTable()
        {
            return _Connection.CreateTableAsync<TrainingEvent>();
        }

        public async Task RecreateTrainingEventsTable()
        {
            await _Connection.DropTableAsync<TrainingEvent>();
            await CreateTrainingEventsTable();
        }
    }
}
