/*
 * Wraps one sqlite-net async connection on the given file path. The constructor blocks until every
 * mapped table exists. After that, callers either run their own SQL or use typed helpers. Their
 * own SQL goes through ExecuteTrans for batches, Execute for one parameterized statement, and the
 * Query methods for typed reads. The typed helpers insert one object, read or empty the menu, or
 * delete every row of a table.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;

namespace SafetyInspection.Models
{
    /// <summary>
    /// The module's local store (sqlite-net). Most rows are written by the callers' own SQL through
    /// ExecuteTrans; the Query*Table methods run the given SQL with its parameters and map the
    /// columns onto the named model.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Created once per instance and shared by every method; nothing in this class closes it.
        /// </summary>
        readonly SQLiteAsyncConnection _database;

        /// <summary>
        /// CreateTablesAsync creates each missing table and adds missing columns to existing ones
        /// without dropping any. Wait() makes the constructor return only after that finishes, and
        /// a failure surfaces here as an AggregateException.
        /// </summary>
        public Database(string dbPath)
        {
            _database = new SQLiteAsyncConnection(dbPath);
            // jobs and cat are each mapped by two classes; creating both adds every column either
            // of them names.
            _database.CreateTablesAsync(CreateFlags.None, typeof(jobs), typeof(job), typeof(jobcat), typeof(jobsubcat),
                typeof(jobpics), typeof(jobcomments), typeof(cat), typeof(category), typeof(subcat), typeof(cattype),
                typeof(company), typeof(jobTypes), typeof(accountSettings), typeof(severityRatings),
                typeof(contributingFactors), typeof(responsibleParties), typeof(responsiblePartiesCustomerExcludes),
                typeof(responsiblePartiesCustomerIncludes), typeof(jobBankGroups), typeof(jobBankJobs),
                typeof(jobBankJobsComments), typeof(jobBankJobsGroupsXref), typeof(menu), typeof(syncTable)).Wait();
        }

        /// <summary>
        /// Runs every SQL string of the list in one transaction.
        /// </summary>
        public Task ExecuteTrans(ArrayList commands)
        {
            // The delegate runs on sqlite-net's synchronous connection inside one transaction. If
            // any command throws, nothing from the batch is kept and the exception reaches the
            // returned task. An empty list commits nothing.
            return _database.RunInTransactionAsync(connection =>
            {
                foreach (object command in commands)
                {
                    // Each item is turned into text with ToString and run with no parameters, so
                    // any values must already be part of the SQL string.
                    connection.Execute(command.ToString());
                }
            });
        }

        /// <summary>
        /// Runs one statement with its parameters.
        /// </summary>
        public Task<int> Execute(string sql, params object[] args) => _database.ExecuteAsync(sql, args);

        #region Queries
        /// <summary>
        /// Each Query method passes args in order to the "?" placeholders and fills one object of
        /// the named type per row, matching columns to properties by name. For example,
        /// QueryCatTable(sql, "A", 3) binds "A" to the first placeholder and 3 to the second.
        /// </summary>
        public Task<List<jobs>> QueryJobsTable(string sql, params object[] args) => _database.QueryAsync<jobs>(sql, args);
        public Task<List<job>> QueryJobTable(string sql, params object[] args) => _database.QueryAsync<job>(sql, args);
        public Task<List<jobcat>> QueryJobCatTable(string sql, params object[] args) => _database.QueryAsync<jobcat>(sql, args);
        public Task<List<jobsubcat>> QueryJobSubCatTable(string sql, params object[] args) => _database.QueryAsync<jobsubcat>(sql, args);
        /// <summary>
        /// subCatDisplay and jobobs are not among the types created in the constructor, so these
        /// two calls only shape results. The SQL must produce their columns from tables that exist.
        /// </summary>
        public Task<List<subCatDisplay>> QueryJobSubCatDisplayTable(string sql, params object[] args) => _database.QueryAsync<subCatDisplay>(sql, args);
        public Task<List<jobobs>> QueryJobObsTable(string sql, params object[] args) => _database.QueryAsync<jobobs>(sql, args);
        public Task<List<jobpics>> QueryJobPicsTable(string sql, params object[] args) => _database.QueryAsync<jobpics>(sql, args);
        public Task<List<jobcomments>> QueryJobsCommentsTable(string sql, params object[] args) => _database.QueryAsync<jobcomments>(sql, args);
        public Task<List<cat>> QueryCatTable(string sql, params object[] args) => _database.QueryAsync<cat>(sql, args);
        public Task<List<subcat>> QuerySubCatTable(string sql, params object[] args) => _database.QueryAsync<subcat>(sql, args);
        public Task<List<cattype>> QueryCatTypeTable(string sql, params object[] args) => _database.QueryAsync<cattype>(sql, args);
        public Task<List<company>> QueryCompanyTable(string sql, params object[] args) => _database.QueryAsync<company>(sql, args);
        /// <summary>
        /// Same call and result type as QueryCompanyTable.
        /// </summary>
        public Task<List<company>> QueryCompany(string sql, params object[] args) => _database.QueryAsync<company>(sql, args);
        public Task<List<jobTypes>> QueryJobTypesTable(string sql, params object[] args) => _database.QueryAsync<jobTypes>(sql, args);
        public Task<List<accountSettings>> QueryAccountSettingsTable(string sql, params object[] args) => _database.QueryAsync<accountSettings>(sql, args);
        public Task<List<severityRatings>> QuerySeverityRatingsTable(string sql, params object[] args) => _database.QueryAsync<severityRatings>(sql, args);
        public Task<List<contributingFactors>> QueryContributingFactorsTable(string sql, params object[] args) => _database.QueryAsync<contributingFactors>(sql, args);
        public Task<List<responsibleParties>> QueryRPTable(string sql, params object[] args) => _database.QueryAsync<responsibleParties>(sql, args);
        public Task<List<jobBankGroups>> QueryJobBankGroupsTable(string sql, params object[] args) => _database.QueryAsync<jobBankGroups>(sql, args);
        public Task<List<jobBankJobs>> QueryJobBankJobsTable(string sql, params object[] args) => _database.QueryAsync<jobBankJobs>(sql, args);
        public Task<List<jobBankJobsComments>> QueryJobBankJobsCommentsTable(string sql, params object[] args) => _database.QueryAsync<jobBankJobsComments>(sql, args);
        public Task<List<syncTable>> QuerySyncTable(string sql, params object[] args) => _database.QueryAsync<syncTable>(sql, args);
        #endregion

        #region Menu
        /// <summary>
        /// Reads the whole menu table with no filter or ordering, so rows come back in whatever
        /// order SQLite returns them.
        /// </summary>
        public Task<List<menu>> GetMenuAsync() => _database.Table<menu>().ToListAsync();
        public Task<int> SaveMenuAsync(menu item) => _database.InsertAsync(item);
        /// <summary>
        /// Deletes all menu rows. Together with SaveMenuAsync, this lets a caller replace the menu
        /// by emptying it and inserting each item again.
        /// </summary>
        public Task<int> DropMenuAsync() => _database.DeleteAllAsync<menu>();
        #endregion

        #region Save
        /// <summary>
        /// Every Save method inserts a new row and resolves to the number of rows added. None of
        /// them updates an existing row, so saving an object whose primary key is already stored
        /// fails if the type declares such a key.
        /// </summary>
        public Task<int> SaveCatTypeAsync(cattype item) => _database.InsertAsync(item);
        public Task<int> SaveCompanyAsync(company item) => _database.InsertAsync(item);
        public Task<int> SaveJobTypesAsync(jobTypes item) => _database.InsertAsync(item);
        public Task<int> SaveAccountSettingsAsync(accountSettings item) => _database.InsertAsync(item);
        public Task<int> SaveSeverityRatingsAsync(severityRatings item) => _database.InsertAsync(item);
        public Task<int> SaveContributingFactorsAsync(contributingFactors item) => _database.InsertAsync(item);
        public Task<int> SaveResponsiblePartiesAsync(responsibleParties item) => _database.InsertAsync(item);
        public Task<int> SaveResponsiblePartiesCustomerExcludesAsync(responsiblePartiesCustomerExcludes item) => _database.InsertAsync(item);
        public Task<int> SaveResponsiblePartiesCustomerIncludesAsync(responsiblePartiesCustomerIncludes item) => _database.InsertAsync(item);
        public Task<int> SaveJobBankGroupsAsync(jobBankGroups item) => _database.InsertAsync(item);
        public Task<int> SaveJobBankJobsAsync(jobBankJobs item) => _database.InsertAsync(item);
        public Task<int> SaveJobBankCommentsAsync(jobBankJobsComments item) => _database.InsertAsync(item);
        public Task<int> SaveJobBankJobsGroupsXrefAsync(jobBankJobsGroupsXref item) => _database.InsertAsync(item);
        public Task<int> SaveSyncTablesAsync(syncTable item) => _database.InsertAsync(item);
        #endregion

        #region Drop (empties the table)
        /// <summary>
        /// Each Drop method deletes every row of its table through DeleteAllAsync and resolves to
        /// the number of rows deleted. The table and its columns stay, so later inserts and queries
        /// still work without running the constructor again.
        /// </summary>
        public Task<int> DropJobsTablesAsync() => _database.DeleteAllAsync<jobs>();
        public Task<int> DropJobCatTablesAsync() => _database.DeleteAllAsync<jobcat>();
        public Task<int> DropJobSubCatTablesAsync() => _database.DeleteAllAsync<jobsubcat>();
        public Task<int> DropJobPicsTablesAsync() => _database.DeleteAllAsync<jobpics>();
        public Task<int> DropJobsCommentsTablesAsync() => _database.DeleteAllAsync<jobcomments>();
        public Task<int> DropCatAsync() => _database.DeleteAllAsync<cat>();
        public Task<int> DropSubCatAsync() => _database.DeleteAllAsync<subcat>();
        public Task<int> DropCatTypeAsync() => _database.DeleteAllAsync<cattype>();
        public Task<int> DropCompanyAsync() => _database.DeleteAllAsync<company>();
        public Task<int> DropJobTypesAsync() => _database.DeleteAllAsync<jobTypes>();
        public Task<int> DropAccountSettingsAsync() => _database.DeleteAllAsync<accountSettings>();
        public Task<int> DropSeverityRatingsAsync() => _database.DeleteAllAsync<severityRatings>();
        public Task<int> DropContributingFactorsAsync() => _database.DeleteAllAsync<contributingFactors>();
        public Task<int> DropResponsiblePartiesAsync() => _database.DeleteAllAsync<responsibleParties>();
        public Task<int> DropResponsiblePartiesCustomerExcludesAsync() => _database.DeleteAllAsync<responsiblePartiesCustomerExcludes>();
        public Task<int> DropResponsiblePartiesCustomerIncludesAsync() => _database.DeleteAllAsync<responsiblePartiesCustomerIncludes>();
        public Task<int> DropJobBankGroupsAsync() => _database.DeleteAllAsync<jobBankGroups>();
        public Task<int> DropJobBankJobsAsync() => _database.DeleteAllAsync<jobBankJobs>();
        public Task<int> DropJobBankCommentsAsync() => _database.DeleteAllAsync<jobBankJobsComments>();
        public Task<int> DropJobBankJobsGroupsXrefAsync() => _database.DeleteAllAsync<jobBankJobsGroupsXref>();
        public Task<int> DropSyncTablesAsync() => _database.DeleteAllAsync<syncTable>();
        #endregion
    }
}
