/*
 * Rebuilds the menu table with a rowId autoincrement primary key: it renames the old table,
 * creates the new layout, copies the five data columns across and drops the old copy. It then
 * creates an index on trainingEventUsers(tu) and drops trainingEventsIdx1.
 */
using System;
using System.Collections.Generic;

namespace SafetyTraining.Services.Migrations
{
    /// <summary>
    /// Accounts for database that was made by accidentally running Appcelerator explore app
    /// </summary>
    public class AppceleratorMigrator : MigratorBase
    {
        /// <summary>
        /// Compared with the stored version, so it also runs for databases whose version was
        /// inferred as 1.5.
        /// </summary>
        public override Version AppliesToVersion => new Version("1.5");

        public AppceleratorMigrator(SQLite.SQLiteAsyncConnection connection) : base(connection)
        {

        }

        protected override List<string> GetMigrationScripts()
        {
            return new List<string>
            {
                "ALTER TABLE menu RENAME TO menu_temp",
                "CREATE TABLE menu (rowId INTEGER PRIMARY KEY AUTOINCREMENT, t TEXT, a TEXT, au INTEGER, o INTEGER, oo INTEGER)",
                "INSERT INTO menu (t, a, au, o, oo) SELECT t, a, au, o, oo FROM menu_temp",
                "DROP TABLE menu_temp",
                "CREATE INDEX IF NOT EXISTS trainingEventUsersIdx2 ON trainingEventUsers(tu)",
                "DROP INDEX IF EXISTS trainingEventsIdx1"
            };
        }
    }
}
