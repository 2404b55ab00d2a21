/*
 * Runs schema migrations against the shared SQLite connection and works out which version a
 * database is at. A subclass supplies the version it applies to and an ordered list of SQL
 * statements. Migrate runs all of them in one transaction and returns false if any statement
 * throws. The static helpers read the DbVersion row, creating that table first. When no row
 * exists, they infer a version from whether a menu table exists.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Essentials;

namespace SafetyTraining.Services.Migrations
{
    public abstract class MigratorBase : IMigrator
    {
        private readonly SQLiteAsyncConnection _Connection;

        public abstract Version AppliesToVersion { get; }

        protected abstract List<string> GetMigrationScripts();

        public MigratorBase(SQLiteAsyncConnection connection)
        {
            _Connection = connection;
        }

        public async Task<bool> Migrate()
        {
            var scripts = GetMigrationScripts();
            try
            {
                // RunInTransactionAsync rolls back and rethrows when a statement throws, so a
                // failed migration leaves no partial changes and ends in the catch below.
                await _Connection.RunInTransactionAsync((conn) =>
                {
                    foreach(var script in scripts)
                    {
                        conn.Execute(script);
                    }                   
                });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static async Task<DbVersion> GetDatabaseVersion(SQLiteAsyncConnection connection)
        {
            // Makes sure the version table exists, so the read below finds a table even on a
            // database made before versions were tracked.
            await connection.CreateTableAsync<DbVersion>();

            var version = await connection.Table<DbVersion>().FirstOrDefaultAsync();
            if (version == null)
            {
                //this database was made before the code that tracks versions
                version = await FindVersionByCheckingTableStructure(connection);
            }

            return version;
        }

        private static async Task<DbVersion> FindVersionByCheckingTableStructure(SQLiteAsyncConnection connection)
        {
            Console.WriteLine("Checking database structure to determine version number...");

            var menuTableInfo = await connection.GetTableInfoAsync("menu");

            if (menuTableInfo == null || menuTableInfo.Count == 0)
            {
                // No menu table means a new database, so it is recorded at the running app
                // version, e.g. "V 2.0" stored as "2.0". Because that equals the app version, no
                // migrator runs.
                var newVersion = new DbVersion { Id = 1, CurrentVersion = Variables.AppVersion.Replace("V ", "") };
                await connection.InsertOrReplaceAsync(newVersion);
                return newVersion;
            }

            // An existing menu table with no version row is taken as the 1.5 layout, so the 1.5
            // migrator runs; Id 1 with insert-or-replace keeps a single row.
            var appceleratorVersion = new DbVersion { Id = 1, CurrentVersion = "1.5" };
            await connection.InsertOrReplaceAsync(appceleratorVersion);
            return appceleratorVersion;
        }
    }
}
