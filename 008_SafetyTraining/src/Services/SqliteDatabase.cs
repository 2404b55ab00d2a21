/*
 * Stores meetings, attendance, signatures, photos and menu items in one SQLite file for offline
 * use, behind the same provider interface the synchronizer uses for the remote service. The first
 * instance opens a connection kept in a static field and brings the schema up to the running app
 * version through the migrators. It then creates any missing tables. Later instances reuse that
 * connection and skip both steps. File paths are stored as the file manager returns them and
 * expanded to full paths when meetings are read. Several catalog and meeting calls answer with
 * empty lists or false without touching the database.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SafetyTraining.Models;
using SafetyTraining.Services.Migrations;
using Xamarin.Essentials;
using System.IO;
using Xamarin.Forms.Internals;

namespace SafetyTraining.Services
{
    public class SqliteDatabase : IDataProvider, IMenuItemDatabase
    {
        /// <summary>
        /// Static, so every instance shares one connection; a non-null value also means setup has
        /// already run.
        /// </summary>
        private static SQLite.SQLiteAsyncConnection _Connection;
        private readonly SqliteDatabaseCreator _Creator;
        private readonly FileManager _FileManager;


        public bool SupportsOfflineUse => true;

        public SqliteDatabase(string filePath)
        {
            // Built from the static field, which is still null for the very first instance; it is
            // built again below once the connection exists.
            _Creator = new SqliteDatabaseCreator(_Connection);
            _FileManager = new FileManager();

            if (_Connection != null)
                return;

            _Connection = new SQLite.SQLiteAsyncConnection(filePath);
            _Creator = new SqliteDatabaseCreator(_Connection);

            // Migration runs first because the version check inspects the existing table layout;
            // table creation follows and adds only what is still missing. Both run on the thread
            // pool and are waited on, so the constructor blocks until setup ends.
            Task.Run(() => Migrate()).Wait();
            Task.Run(() => CreateTablesIfNeeded()).Wait();
        }

        private async Task Migrate()
        {
            // Strips the "V " prefix, e.g. "V 2.0" becomes "2.0", which System.Version can parse;
            // a value it cannot parse throws here.
            var thisAppVersion = Variables.AppVersion.Replace("V ", "");
            var thisVersion = new Version(thisAppVersion);

            var databaseVersion = await MigratorBase.GetDatabaseVersion(_Connection);

            if (databaseVersion.ParsedVersion >= thisVersion)
                return;

            // Migrators at or above the stored version run in ascending order. Example: with
            // stored 1.5 and app 2.0, the 1.5 migrator qualifies because 1.5 >= 1.5; with stored
            // 1.6 it would be skipped.
            var migrators = FindAllMigrators()
                .Where(x => x.AppliesToVersion >= databaseVersion.ParsedVersion)
                .OrderBy(x => x.AppliesToVersion);

            foreach(var migrator in migrators)
            {
                var success = await migrator.Migrate();
                // The loop stops at the first failure and leaves the version row unchanged, so the
                // same migrators are tried again on the next start.
                if (!success)
                    return;
            }

            // Reached only when every selected migrator succeeded or none applied; the version row
            // read or inserted earlier is updated in place.
            databaseVersion.CurrentVersion = thisAppVersion;
            await _Connection.UpdateAsync(databaseVersion);
        }

        private List<MigratorBase> FindAllMigrators()
        {
            var migratorType = typeof(MigratorBase);

            // Uses reflection to collect every public, concrete type in this assembly that derives
            // from MigratorBase, creating each with the shared connection. A new migrator
            // therefore only needs a public constructor that takes SQLiteAsyncConnection.
            return migratorType.Assembly.ExportedTypes
                .Where(x => migratorType.IsAssignableFrom(x) && !x.IsInterface && !x.IsAbstract)
                .Select(x => Activator.CreateInstance(x, _Connection))
                .Cast<MigratorBase>()
                .ToList();
        }

        /// <summary>
        /// Uses the creator that was built with the shared connection.
        /// </summary>
        private async Task CreateTablesIfNeeded() => await _Creator.Create();

        public async Task DeleteAllMenuItems()
        {
            // Drops and recreates the table, so every row is removed and the schema comes from the
            // current model.
            await _Creator.RecreateMenuItemTable();
        }

        public Task<List<MenuItem>> GetAllMenuItems()
        {
            return _Connection.Table<MenuItem>().ToListAsync();
        }

        public Task<int> Save(MenuItem _menuItem)
        {
            return _Connection.InsertAsync(_menuItem);
        }

        /// <summary>
        /// Accepts either a full path or one the file manager can expand; returns null when neither
        /// form names an existing file.
        /// </summary>
        public async Task<byte[]> GetPhotoBytes(String filePath)
        {
            if (!File.Exists(filePath))
            {
                filePath = _FileManager.ConvertToFullPath(filePath);
                if (!File.Exists(filePath))
                {
                    return null;
                }
            }

            return File.ReadAllBytes(filePath);
        }

        public async Task<List<TrainingEvent>> GetTrainingEvents(bool includeUnsent)
        {
            // Sorted newest first by MeetingDate read as MM-dd-yyyy; a date that does not parse
            // sorts as DateTime.MinValue, which puts it last.
            var loadedMeetings = (await _Connection.Table<TrainingEvent>().ToListAsync())
                .OrderByDescending(x => DateTime.TryParseExact(x.MeetingDate, "MM-dd-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.MinValue).ToList();
            loadedMeetings.ForEach(x =>
            {
                // Stored paths are expanded to full paths on the returned objects only; nothing is
                // saved back here.
                x.FileName = _FileManager.ConvertToFullPath(x.FileName);
                x.SpanishFileName = _FileManager.ConvertToFullPath(x.SpanishFileName);
                x.PictureFile = _FileManager.ConvertToFullPath(x.PictureFile);
            });

            return loadedMeetings;
        }

        /// <summary>
        /// Answers with a new empty list without querying the database.
        /// </summary>
        public Task<List<Industry>> GetIndustries()
        {
            return Task.FromResult(new List<Industry>());
        }

        public Task<List<Category>> GetCategories(int industryId)
        {
            return Task.FromResult(new List<Category>());
        }

        public Task<List<ToolBoxTalk>> GetToolBoxTalks(int industryId, int categoryId, string searchTerms)
        {
            return Task.FromResult(new List<ToolBoxTalk>());
        }

        public Task<List<UserGroup>> GetUserGroups(int trainingEventId)
        {
            return Task.FromResult(new List<UserGroup>());
        }

        public Task<bool> CreateMeeting(string title,
                                        string description,
                                        int toolBoxTalkId,
                                        DateTime meetingDate,
                                        string location,
                                        string project,
                                        string notes,
                                        List<string> selectedEmployeeGroups,
                                        string divison,
                                        string community)
        {
            return Task.FromResult(false);
        }

        public Task<List<EventUser>> GetAttendance(int trainingEventId)
        {
            // The filter and the ordering by last name run in SQL; a meeting with no rows gives an
            // empty list.
            return _Connection.Table<EventUser>().Where(x => x.TrainingEventId == trainingEventId).OrderBy(x => x.LastName).ToListAsync();
        }

        public async Task<bool> Save(int trainingEventId, List<EventUser> attendance)
        {
            // Each user is stamped with the meeting id and inserted one at a time, outside a
            // transaction, so an exception part way leaves the earlier rows saved.
            foreach (var user in attendance)
            {
                user.TrainingEventId = trainingEventId;
                await _Connection.InsertAsync(user);
            }
            return true;
        }

        public async Task<bool> Update(int trainingEventId, List<EventUser> attendance)
        {
            foreach (var user in attendance)
            {
                user.TrainingEventId = trainingEventId;
                try
                {
                    // Writes only the selected flag column s, matched on meeting and user; the
                    // values are bound as string parameters.
                    string sql = "UPDATE trainingEventUsers SET s = ? WHERE te = ? AND tu = ?";

                    await _Connection.ExecuteAsync(sql, user.Selected.ToString(), user.TrainingEventId.ToString(), user.TrainingUserId.ToString());
                }
                catch (Exception error)
                {
                    // An error for one user is caught, so the remaining users are still updated;
                    // the method returns true either way.
                    var errormsg = error.Message;
                }
            }
            return true;
        }

        public Task<List<EventUser>> GetSignatures(int trainingEventId)
        {
            // Only attendees whose Selected is 1 are returned as signers.
            return _Connection.Table<EventUser>().Where(x => x.TrainingEventId == trainingEventId && x.Selected == 1).OrderBy(x => x.LastName).ToListAsync();
        }

        public async Task<bool> SaveSignature(int trainingEventId, int userId, byte[] signature)
        {
            // Finds the attendee row by user and meeting; with no row it returns false before any
            // file is written.
            var user = await _Connection.Table<EventUser>().Where(x => x.TrainingUserId == userId && x.TrainingEventId == trainingEventId).FirstOrDefaultAsync();
            if (user == null)
                return false;


            // The file manager stores the bytes and returns the path kept on the row.
            user.SignatureFile = _FileManager.ConvertToSavedPath(signature, FileType.Signature);

            // True only when sqlite-net reports exactly one affected row.
            return await _Connection.InsertOrReplaceAsync(user) == 1;
        }

        public async Task<bool> DeleteSignature(int trainingEventId, int userId)
        {
            var user = await _Connection.Table<EventUser>().Where(x => x.TrainingUserId == userId && x.TrainingEventId == trainingEventId).FirstOrDefaultAsync();
            if (user == null)
                return false;

            // The file is deleted only when a path is set and the file exists; the row is saved
            // with an empty path in both cases.
            if (!String.IsNullOrWhiteSpace(user.SignatureFile) && File.Exists(user.SignatureFile))
            {
                File.Delete(user.SignatureFile); //Removing Signature File
            }

            user.SignatureFile = String.Empty;
            return await _Connection.InsertOrReplaceAsync(user) == 1;
        }

        public async Task<bool> SavePhoto(int trainingEventId, byte[] photo)
        {
            var meeting = await _Connection.Table<TrainingEvent>().Where(x => x.TrainingEventId == trainingEventId).FirstOrDefaultAsync();
            if (meeting == null)
                return false;

            meeting.PictureFile = _FileManager.ConvertToSavedPath(photo, FileType.Photo);

            return await _Connection.InsertOrReplaceAsync(meeting) == 1;
        }

        public async Task<bool> DeletePhoto(int trainingEventId)
        {
            // Clears the photo path column pf with raw SQL for the matching te; the photo file
            // stays on disk, and the result is true even when no row matched.
            string sql = "UPDATE trainingEvents SET pf = '' WHERE te = ?";
            await _Connection.ExecuteAsync(sql, trainingEventId.ToString());

            return true;
        }

        public Task<bool> DeleteEvent(int trainingEventId)
        {
            return Task.FromResult(false);
        }

        public async Task<bool> SaveEvent(TrainingEvent trainingEvent, List<string> employeeGroups)
        {
            // Insert-or-replace by primary key, so saving a known meeting overwrites its row.
            return await _Connection.InsertOrReplaceAsync(trainingEvent) == 1;
        }

        public async Task<bool> DeleteAllEvents()
        {
            // Drops and recreates the table, then reports true.
            await _Creator.RecreateTrainingEventsTable();
            return true;
        }

        public async Task<bool> DeleteAllEventUsers()
        {
            await _Creator.RecreateEventUsersTable();
            return true;
        }
    }
}
