/*
 * Keeps the offline copy of JSAs in SQLite and answers the same data provider calls as the web
 * service with rows shaped the same way. GetTasks flattens tasks, hazards and controls into one
 * row per combination. The hazard, control, PPE and training getters merge the full reference list
 * with the JSA's chosen links, so unchosen items come back as unsaved rows. Each successful change
 * to a JSA's tasks, hazards, controls, PPE, training, chemicals, photos, attendees or signatures
 * ends with MarkModified, which flags the Topic for GetTopicsForSync. New child rows take ids from
 * NextId, one above the largest id in that table, while new JSAs count down from -1. Photos and
 * signatures are stored as files through IFileManager, and only their saved names go into the
 * rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SafetyJSA.Models;
using Splat;
using Sri.Xamarin.Controls;

namespace SafetyJSA.Services
{
    /// <summary>
    /// The local database: the menu cache and the offline data provider. Reference lists (hazards,
    /// controls, PPE, training, chemicals, users, groups) are downloaded from Settings; a JSA's own
    /// rows hang off its TopicId. All instances share one static connection, so only the first
    /// constructor call opens the file and creates the tables.
    /// </summary>
    public class SqliteDatabase : IDataProvider, IMenuItemDatabase
    {
        /// <summary>
        /// Static, so every instance uses the connection opened first, and the filePath passed to
        /// any later constructor call is ignored.
        /// </summary>
        private static SQLite.SQLiteAsyncConnection _Connection;
        /// <summary>
        /// Taken from Splat's Locator, or a new FileManager when none is registered; this is set
        /// even on instances that reuse the existing connection.
        /// </summary>
        private readonly IFileManager _FileManager;

        public bool SupportsOfflineUse => true;

        public SqliteDatabase(string filePath)
        {
            _FileManager = Locator.Current.GetService<IFileManager>() ?? new FileManager();

            // Later instances return here, after setting _FileManager but before any connection or
            // table work.
            if (_Connection != null)
                return;

            // Without FullMutex the connection takes its own lock around each call, so the
            // settings page's parallel list downloads don't interleave their transactions.
            _Connection = new SQLite.SQLiteAsyncConnection(filePath, SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create);
            // Blocks the calling thread so the tables exist before the first query.
            Task.Run(() => CreateTablesIfNeeded()).Wait();
        }

        /// <summary>
        /// Split into four batches because the generic CreateTablesAsync overloads take at most
        /// five types. sqlite-net creates tables that are missing and keeps the ones that exist.
        /// </summary>
        private async Task CreateTablesIfNeeded()
        {
            await _Connection.CreateTablesAsync<MenuItem, Topic, TopicSection, TopicTask, TaskHazard>();
            await _Connection.CreateTablesAsync<TaskHazardControl, TopicPPE, TopicTraining, TopicChemical, Photo>();
            await _Connection.CreateTablesAsync<Hazard, Control, PPE, Training, Chemical>();
            await _Connection.CreateTablesAsync<UserGroup, UserGroupCrossReference, JSAUser>();
        }

        #region IMenuItemDatabase

        /// <summary>
        /// Dropping and then recreating empties the table in two statements; a query made between
        /// them would find no MenuItem table.
        /// </summary>
        public async Task DeleteAllMenuItems()
        {
            await _Connection.DropTableAsync<MenuItem>();
            await _Connection.CreateTableAsync<MenuItem>();
        }

        public Task<List<MenuItem>> GetAllMenuItems()
        {
            return _Connection.Table<MenuItem>().ToListAsync();
        }

        /// <summary>
        /// Always inserts and never updates an existing row.
        /// </summary>
        public Task<int> Save(MenuItem menuItem)
        {
            return _Connection.InsertAsync(menuItem);
        }

        #endregion

        #region Topics

        /// <summary>
        /// Search is a case-insensitive substring match on Name, so "lad" matches "Ladder work",
        /// and a null Name counts as empty.
        /// </summary>
        public async Task<List<Topic>> GetTopics(string search, int status)
        {
            var topics = await _Connection.Table<Topic>().ToListAsync();
            if (!string.IsNullOrWhiteSpace(search))
            {
                topics = topics.Where(x => (x.Name ?? string.Empty).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            }
            foreach (var topic in topics)
            {
                // Sections are loaded with one query per topic after filtering, so only matched
                // topics cost a query.
                topic.Sections = await GetSections(topic.TopicId);
            }
            // Sorted by name at the end; the default string comparer puts null names first.
            return topics.OrderBy(x => x.Name).ToList();
        }

        public async Task<Topic> GetTopic(int topicId)
        {
            // Returns null when no topic has that id, and sections are attached only when one is
            // found.
            var topic = await _Connection.Table<Topic>().Where(x => x.TopicId == topicId).FirstOrDefaultAsync();
            if (topic != null)
            {
                topic.Sections = await GetSections(topicId);
            }
            return topic;
        }

        /// <summary>
        /// A new JSA (TopicId 0) gets the next local id below zero, which no JSA of the web service
        /// has, and is marked modified. The JSA Bank is not kept offline, so bankTopicId is not
        /// used here.
        /// </summary>
        public async Task<int> Save(Topic topic, int bankTopicId)
        {
            if (topic.TopicId == 0)
            {
                // Takes the smallest stored id capped at 0, minus one: ids {5, -2} give -3, ids
                // {5, 8} give -1, and an empty table gives -1 through DefaultIfEmpty.
                topic.TopicId = Math.Min(0, (await _Connection.Table<Topic>().ToListAsync()).Select(x => x.TopicId).DefaultIfEmpty().Min()) - 1;
                topic.Modified = 1;
            }

            // Replaces any stored row with the same primary key, taking every column from the
            // caller's object, Modified included, so an existing topic is not forced to modified
            // here.
            await _Connection.InsertOrReplaceAsync(topic);

            // Sections are rewritten wholesale: the old rows are deleted, then every section in
            // the list is inserted again, so a section dropped from the list disappears from the
            // table.
            await _Connection.ExecuteAsync("DELETE FROM TopicSection WHERE TopicId = ?", topic.TopicId);
            foreach (var section in topic.Sections ?? new List<TopicSection>())
            {
                // RowId is cleared before insert, here and wherever this class re-inserts rows, so
                // the value on the caller's object is not reused.
                section.RowId = 0;
                section.TopicId = topic.TopicId;
                await _Connection.InsertAsync(section);
            }

            return topic.TopicId;
        }

        public async Task<bool> Delete(int topicId)
        {
            // Photo files are deleted first, because their names are read from the Photo rows that
            // the loop below removes.
            foreach (var photo in await _Connection.Table<Photo>().Where(x => x.TopicId == topicId).ToListAsync())
            {
                _FileManager.Delete(photo.File);
            }
            // Table names are written into the SQL text because SQLite parameters can stand only
            // for values, not names; every listed table needs a TopicId column.
            foreach (var table in new[] { "Topic", "TopicSection", "TopicTask", "TaskHazard", "TaskHazardControl", "TopicPPE", "TopicTraining", "TopicChemical", "Photo", "JSAUser" })
            {
                await _Connection.ExecuteAsync($"DELETE FROM {table} WHERE TopicId = ?", topicId);
            }
            return true;
        }

        /// <summary>
        /// Cloning is done by the web service only.
        /// </summary>
        public Task<bool> Clone(int topicId) => Task.FromResult(false);

        /// <summary>
        /// Bank data is not kept offline, so both bank calls return empty lists.
        /// </summary>
        public Task<List<BankGroup>> GetBankGroups() => Task.FromResult(new List<BankGroup>());

        public Task<List<Topic>> GetBanks(string search, string groupId) => Task.FromResult(new List<Topic>());

        /// <summary>
        /// Empties every JSA table except the downloaded users, which sit under TopicId 0; among
        /// users, only JSA attendees are removed. The reference lists are untouched, and the file
        /// manager's DeleteAll runs last.
        /// </summary>
        public async Task<bool> DeleteAllJSAs()
        {
            foreach (var table in new[] { "Topic", "TopicSection", "TopicTask", "TaskHazard", "TaskHazardControl", "TopicPPE", "TopicTraining", "TopicChemical", "Photo" })
            {
                await _Connection.ExecuteAsync($"DELETE FROM {table}");
            }
            await _Connection.ExecuteAsync("DELETE FROM JSAUser WHERE TopicId <> 0");
            _FileManager.DeleteAll();
            return true;
        }

        /// <summary>
        /// Returns the topics flagged by MarkModified or by saving a new JSA, without their
        /// sections attached.
        /// </summary>
        public Task<List<Topic>> GetTopicsForSync()
        {
            return _Connection.Table<Topic>().Where(x => x.Modified == 1).ToListAsync();
        }

        #endregion

        #region Tasks, hazards and controls

        /// <summary>
        /// One row for each task, hazard and control combination, as the web service gives them:
        /// a task without hazards gives one row with HazardId 0, a hazard without controls one row
        /// with ControlId 0.
        /// </summary>
        public async Task<List<TopicTask>> GetTasks(int topicId)
        {
            var result = new List<TopicTask>();
            var tasks = await _Connection.Table<TopicTask>().Where(x => x.TopicId == topicId).ToListAsync();
            var hazards = await _Connection.Table<TaskHazard>().Where(x => x.TopicId == topicId).ToListAsync();
            var controls = await _Connection.Table<TaskHazardControl>().Where(x => x.TopicId == topicId).ToListAsync();

            // Tasks are ordered by Number; hazards and controls keep the order they are stored in.
            foreach (var task in tasks.OrderBy(x => x.Number))
            {
                var taskHazards = hazards.Where(x => x.TaskId == task.TaskId).ToList();
                if (taskHazards.Count == 0)
                {
                    result.Add(TaskRow(task, null, null));
                }
                // A task with two hazards, one having three controls and the other none, gives 3 +
                // 1 = 4 rows.
                foreach (var hazard in taskHazards)
                {
                    // Controls are matched to a hazard by TaskHazardId, not by TaskId and
                    // HazardId.
                    var hazardControls = controls.Where(x => x.TaskHazardId == hazard.TaskHazardId).ToList();
                    if (hazardControls.Count == 0)
                    {
                        result.Add(TaskRow(task, hazard, null));
                    }
                    hazardControls.ForEach(x => result.Add(TaskRow(task, hazard, x)));
                }
            }
            return result;
        }

        public async Task<int> Save(int topicId, TopicTask task)
        {
            // Looks the task up within this JSA by TaskId; when none is found, a new row is built,
            // carrying over the caller's TaskId.
            var existing = await _Connection.Table<TopicTask>().Where(x => x.TopicId == topicId && x.TaskId == task.TaskId).FirstOrDefaultAsync();
            var row = existing ?? new TopicTask { TopicId = topicId, TaskId = task.TaskId };
            if (row.TaskId == 0)
            {
                // A TaskId of 0 takes the next id from NextId, which scans the tasks of all JSAs,
                // not just this one.
                row.TaskId = await NextId<TopicTask>(x => x.TaskId);
            }
            row.Name = task.Name;
            // A Number of 0 puts the task last: with 3 tasks stored for the JSA, a new one gets 4.
            // An existing task saved with 0 is counted too, so it also gets the count plus one.
            row.Number = task.Number != 0 ? task.Number : (await _Connection.Table<TopicTask>().Where(x => x.TopicId == topicId).CountAsync()) + 1;

            if (existing == null)
                await _Connection.InsertAsync(row);
            else
                await _Connection.UpdateAsync(row);

            await MarkModified(topicId);
            return row.TaskId;
        }

        public async Task<bool> Delete(int topicId, TopicTask task)
        {
            // Controls are found through the task's hazards because they link by TaskHazardId;
            // they are deleted first, then the hazards, then the task, and only TaskId is read
            // from the task object.
            foreach (var hazard in await _Connection.Table<TaskHazard>().Where(x => x.TopicId == topicId && x.TaskId == task.TaskId).ToListAsync())
            {
                await _Connection.ExecuteAsync("DELETE FROM TaskHazardControl WHERE TopicId = ? AND TaskHazardId = ?", topicId, hazard.TaskHazardId);
            }
            await _Connection.ExecuteAsync("DELETE FROM TaskHazard WHERE TopicId = ? AND TaskId = ?", topicId, task.TaskId);
            await _Connection.ExecuteAsync("DELETE FROM TopicTask WHERE TopicId = ? AND TaskId = ?", topicId, task.TaskId);
            await MarkModified(topicId);
            return true;
        }

        /// <summary>
        /// Moves the task to the given number; the task that held that number takes the old one.
        /// </summary>
        public async Task<bool> UpdateTaskNumber(int topicId, int taskId, int number)
        {
            var tasks = await _Connection.Table<TopicTask>().Where(x => x.TopicId == topicId).ToListAsync();
            var task = tasks.FirstOrDefault(x => x.TaskId == taskId);
            // Returns false when the task is not in this JSA, and nothing is marked modified then.
            if (task == null)
                return false;

            // This is a swap, not a shift: with numbers 1, 2 and 3, moving the task at 3 to 1
            // gives the old first task number 3. When no task holds the number, only the moved
            // task changes.
            var other = tasks.FirstOrDefault(x => x.Number == number);
            if (other != null)
            {
                other.Number = task.Number;
                await _Connection.UpdateAsync(other);
            }
            task.Number = number;
            await _Connection.UpdateAsync(task);
            await MarkModified(topicId);
            return true;
        }

        public async Task<List<TaskHazard>> GetTaskHazards(int topicId, int taskId)
        {
            // The result holds one entry per reference hazard: the stored link when this task has
            // one, otherwise a new unsaved TaskHazard with only its ids and name filled in.
            var links = await _Connection.Table<TaskHazard>().Where(x => x.TopicId == topicId && x.TaskId == taskId).ToListAsync();
            var result = new List<TaskHazard>();
            foreach (var hazard in await _Connection.Table<Hazard>().ToListAsync())
            {
                var link = links.FirstOrDefault(x => x.HazardId == hazard.HazardId);
                result.Add(link ?? new TaskHazard { TopicId = topicId, TaskId = taskId, HazardId = hazard.HazardId, Name = hazard.Name });
            }
            // Hazards attached while online but missing from the downloaded list are kept too.
            result.AddRange(links.Where(x => !result.Contains(x)));
            return result;
        }

        public async Task<int> Save(int topicId, TaskHazard hazard)
        {
            // Matches on task and reference hazard, so saving the same hazard twice updates a
            // single row; copying the stored RowId and TaskHazardId makes UpdateAsync hit that row
            // and keeps the id stable.
            var existing = await _Connection.Table<TaskHazard>().Where(x => x.TopicId == topicId && x.TaskId == hazard.TaskId && x.HazardId == hazard.HazardId).FirstOrDefaultAsync();
            hazard.TopicId = topicId;
            if (existing != null)
            {
                hazard.RowId = existing.RowId;
                hazard.TaskHazardId = existing.TaskHazardId;
                await _Connection.UpdateAsync(hazard);
            }
            else
            {
                hazard.RowId = 0;
                // A new row keeps any nonzero TaskHazardId it already has; 0 takes the next id
                // counted across all JSAs.
                if (hazard.TaskHazardId == 0)
                    hazard.TaskHazardId = await NextId<TaskHazard>(x => x.TaskHazardId);
                await _Connection.InsertAsync(hazard);
            }
            await MarkModified(topicId);
            // This id is the key that GetTaskHazardControls and the control saves use to link
            // controls to the hazard.
            return hazard.TaskHazardId;
        }

        public async Task<bool> Delete(int topicId, TaskHazard hazard)
        {
            // Controls link by TaskHazardId, so they are deleted before their hazard, using the
            // same id.
            await _Connection.ExecuteAsync("DELETE FROM TaskHazardControl WHERE TopicId = ? AND TaskHazardId = ?", topicId, hazard.TaskHazardId);
            await _Connection.ExecuteAsync("DELETE FROM TaskHazard WHERE TopicId = ? AND TaskHazardId = ?", topicId, hazard.TaskHazardId);
            await MarkModified(topicId);
            return true;
        }

        /// <summary>
        /// Adds to the reference list only: the hazard is linked to no task and no JSA is marked
        /// modified. The next ReplaceAll of hazards from a download removes it.
        /// </summary>
        public async Task<int> SaveNewHazard(string hazard)
        {
            var newHazard = new Hazard { HazardId = await NextId<Hazard>(x => x.HazardId), Name = hazard };
            await _Connection.InsertAsync(newHazard);
            return newHazard.HazardId;
        }

        /// <summary>
        /// The same merge as GetTaskHazards, over the control list; new rows carry taskId, hazardId
        /// and taskHazardId from the arguments, so a later Save links them to the right hazard.
        /// </summary>
        public async Task<List<TaskHazardControl>> GetTaskHazardControls(int topicId, int taskId, int hazardId, int taskHazardId)
        {
            var links = await _Connection.Table<TaskHazardControl>().Where(x => x.TopicId == topicId && x.TaskHazardId == taskHazardId).ToListAsync();
            var result = new List<TaskHazardControl>();
            foreach (var control in await _Connection.Table<Control>().ToListAsync())
            {
                var link = links.FirstOrDefault(x => x.ControlId == control.ControlId);
                result.Add(link ?? new TaskHazardControl { TopicId = topicId, TaskId = taskId, HazardId = hazardId, TaskHazardId = taskHazardId, ControlId = control.ControlId, Name = control.Name });
            }
            result.AddRange(links.Where(x => !result.Contains(x)));
            return result;
        }

        public async Task<bool> Save(int topicId, TaskHazardControl control)
        {
            // Matches on TaskHazardId and ControlId, copying the stored RowId and
            // TaskHazardControlId as the hazard save does; the result is true whether the row was
            // inserted or updated.
            var existing = await _Connection.Table<TaskHazardControl>().Where(x => x.TopicId == topicId && x.TaskHazardId == control.TaskHazardId && x.ControlId == control.ControlId).FirstOrDefaultAsync();
            control.TopicId = topicId;
            if (existing != null)
            {
                control.RowId = existing.RowId;
                control.TaskHazardControlId = existing.TaskHazardControlId;
                await _Connection.UpdateAsync(control);
            }
            else
            {
                control.RowId = 0;
                if (control.TaskHazardControlId == 0)
                    control.TaskHazardControlId = await NextId<TaskHazardControl>(x => x.TaskHazardControlId);
                await _Connection.InsertAsync(control);
            }
            await MarkModified(topicId);
            return true;
        }

        public async Task<bool> Delete(int topicId, TaskHazardControl control)
        {
            // Deletes by TaskHazardControlId, so the object needs its stored id, not just
            // ControlId.
            await _Connection.ExecuteAsync("DELETE FROM TaskHazardControl WHERE TopicId = ? AND TaskHazardControlId = ?", topicId, control.TaskHazardControlId);
            await MarkModified(topicId);
            return true;
        }

        public async Task<int> SaveNewControl(string control)
        {
            // Like SaveNewHazard, this touches only the reference list, and a later download of
            // controls replaces it.
            var newControl = new Control { ControlId = await NextId<Control>(x => x.ControlId), Name = control };
            await _Connection.InsertAsync(newControl);
            return newControl.ControlId;
        }

        #endregion

        #region PPE, training and chemicals

        public async Task<List<TopicPPE>> GetPPE(int topicId)
        {
            // Chosen PPE come back as the stored rows; unchosen ones come back as new TopicPPE
            // rows with TopicReqPPEId 0 and the reference description.
            var links = await _Connection.Table<TopicPPE>().Where(x => x.TopicId == topicId).ToListAsync();
            var result = (await _Connection.Table<PPE>().ToListAsync())
                .Select(ppe => links.FirstOrDefault(x => x.PPEId == ppe.PPEId) ?? new TopicPPE { TopicId = topicId, PPEId = ppe.PPEId, Description = ppe.Description })
                .ToList();
            result.AddRange(links.Where(x => !result.Contains(x)));
            return result;
        }

        public async Task<bool> Save(int topicId, TopicPPE ppe)
        {
            // Delete-then-insert keyed on PPEId leaves at most one row per PPE item for the JSA,
            // even when the same item is saved twice.
            await _Connection.ExecuteAsync("DELETE FROM TopicPPE WHERE TopicId = ? AND PPEId = ?", topicId, ppe.PPEId);
            ppe.RowId = 0;
            ppe.TopicId = topicId;
            if (ppe.TopicReqPPEId == 0)
                ppe.TopicReqPPEId = await NextId<TopicPPE>(x => x.TopicReqPPEId);
            await _Connection.InsertAsync(ppe);
            await MarkModified(topicId);
            return true;
        }

        public async Task<bool> Delete(int topicId, TopicPPE ppe)
        {
            await _Connection.ExecuteAsync("DELETE FROM TopicPPE WHERE TopicId = ? AND PPEId = ?", topicId, ppe.PPEId);
            await MarkModified(topicId);
            return true;
        }

        public async Task<List<TopicTraining>> GetTrainings(int topicId)
        {
            var links = await _Connection.Table<TopicTraining>().Where(x => x.TopicId == topicId).ToListAsync();
            var result = (await _Connection.Table<Training>().ToListAsync())
                .Select(training => links.FirstOrDefault(x => x.TrainingId == training.TrainingId) ?? new TopicTraining { TopicId = topicId, TrainingId = training.TrainingId, Description = training.Description })
                .ToList();
            result.AddRange(links.Where(x => !result.Contains(x)));
            return result;
        }

        public async Task<bool> Save(int topicId, TopicTraining training)
        {
            // The same delete-then-insert as the PPE save, keyed on TrainingId.
            await _Connection.ExecuteAsync("DELETE FROM TopicTraining WHERE TopicId = ? AND TrainingId = ?", topicId, training.TrainingId);
            training.RowId = 0;
            training.TopicId = topicId;
            if (training.TopicReqTrainingId == 0)
                training.TopicReqTrainingId = await NextId<TopicTraining>(x => x.TopicReqTrainingId);
            await _Connection.InsertAsync(training);
            await MarkModified(topicId);
            return true;
        }

        public async Task<bool> Delete(int topicId, TopicTraining training)
        {
            await _Connection.ExecuteAsync("DELETE FROM TopicTraining WHERE TopicId = ? AND TrainingId = ?", topicId, training.TrainingId);
            await MarkModified(topicId);
            return true;
        }

        /// <summary>
        /// Case-insensitive substring search over the downloaded chemical list, sorted by name; a
        /// blank search returns every chemical.
        /// </summary>
        public async Task<List<Chemical>> GetChemicals(int topicId, string search)
        {
            var chemicals = await _Connection.Table<Chemical>().ToListAsync();
            return chemicals
                .Where(x => string.IsNullOrWhiteSpace(search) || (x.Name ?? string.Empty).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(x => x.Name)
                .ToList();
        }

        public Task<List<TopicChemical>> GetChemicals(int topicId)
        {
            return _Connection.Table<TopicChemical>().Where(x => x.TopicId == topicId).ToListAsync();
        }

        /// <summary>
        /// Always inserts, with no lookup of an existing row, so saving the same chemical twice
        /// gives two rows.
        /// </summary>
        public async Task<bool> Save(int topicId, TopicChemical chemical)
        {
            chemical.RowId = 0;
            chemical.TopicId = topicId;
            if (chemical.TopicChemicalId == 0)
                chemical.TopicChemicalId = await NextId<TopicChemical>(x => x.TopicChemicalId);
            await _Connection.InsertAsync(chemical);
            await MarkModified(topicId);
            return true;
        }

        public async Task<bool> Delete(int topicId, TopicChemical chemical)
        {
            // Deletes by TopicChemicalId, so each added row is removed on its own.
            await _Connection.ExecuteAsync("DELETE FROM TopicChemical WHERE TopicId = ? AND TopicChemicalId = ?", topicId, chemical.TopicChemicalId);
            await MarkModified(topicId);
            return true;
        }

        #endregion

        #region Photos

        public async Task<List<Photo>> GetPhotos(int topicId)
        {
            var photos = await _Connection.Table<Photo>().Where(x => x.TopicId == topicId).ToListAsync();
            // Stored file names are turned into full paths, so callers can show and read them.
            photos.ForEach(x => x.File = _FileManager.ConvertToFullPath(x.File));
            return photos;
        }

        /// <summary>
        /// Accepts either a full path, as GetPhotos hands out, or a stored file name, and returns
        /// null when neither exists; the file is read synchronously and wrapped in a completed
        /// task.
        /// </summary>
        public Task<byte[]> GetPhotoBytes(string filePath)
        {
            if (!File.Exists(filePath))
            {
                filePath = _FileManager.ConvertToFullPath(filePath);
                if (!File.Exists(filePath))
                {
                    return Task.FromResult<byte[]>(null);
                }
            }

            return Task.FromResult(File.ReadAllBytes(filePath));
        }

        public async Task<int> Save(int topicId, int taskId, string description, byte[] photo)
        {
            // The image file is written through ConvertToSavedPath before the row is inserted, and
            // the returned name is what gets stored; PictureId is counted across the photos of all
            // JSAs, and the photo row is flagged Modified as well as the topic.
            var record = new Photo
            {
                TopicId = topicId,
                PictureId = await NextId<Photo>(x => x.PictureId),
                TaskId = taskId,
                Description = description,
                File = _FileManager.ConvertToSavedPath(photo, FileType.Photo),
                Modified = 1
            };
            await _Connection.InsertAsync(record);
            await MarkModified(topicId);
            return record.PictureId;
        }

        public async Task<bool> Save(int topicId, Photo photo, byte[] bytes)
        {
            var existing = await _Connection.Table<Photo>().Where(x => x.TopicId == topicId && x.PictureId == photo.PictureId).FirstOrDefaultAsync();
            // Updates the row for this PictureId, or creates one if there is none.
            var record = existing ?? new Photo { TopicId = topicId, PictureId = photo.PictureId };
            record.TaskId = photo.TaskId;
            record.Description = photo.Description;
            // Copied from the caller rather than forced to 1, while the topic itself is still
            // marked modified below.
            record.Modified = photo.Modified;
            // Null or empty bytes keep the current file; new bytes delete the old file first, then
            // save the new one and store its name.
            if (bytes != null && bytes.Length > 0)
            {
                _FileManager.Delete(record.File);
                record.File = _FileManager.ConvertToSavedPath(bytes, FileType.Photo);
            }

            if (existing == null)
                await _Connection.InsertAsync(record);
            else
                await _Connection.UpdateAsync(record);
            await MarkModified(topicId);
            return true;
        }

        public async Task<bool> Delete(int topicId, Photo photo)
        {
            // The file and row are removed only when the photo exists, but the topic is marked
            // modified either way.
            var existing = await _Connection.Table<Photo>().Where(x => x.TopicId == topicId && x.PictureId == photo.PictureId).FirstOrDefaultAsync();
            if (existing != null)
            {
                _FileManager.Delete(existing.File);
                await _Connection.DeleteAsync(existing);
            }
            await MarkModified(topicId);
            return true;
        }

        #endregion

        #region Users and signatures

        public Task<List<JSAUser>> GetTopicUsers(int topicId)
        {
            // Attendees are JSAUser rows that carry the JSA's TopicId, sorted by last name.
            return _Connection.Table<JSAUser>().Where(x => x.TopicId == topicId).OrderBy(x => x.LastName).ToListAsync();
        }

        /// <summary>
        /// The JSA's attendees become the users marked selected; a signature already taken by a
        /// user who stays is kept.
        /// </summary>
        public async Task<bool> Save(List<JSAUser> users, int topicId)
        {
            // The old rows are read before they are deleted, so their signature files can be
            // carried over to the users who stay.
            var existing = await GetTopicUsers(topicId);
            await _Connection.ExecuteAsync("DELETE FROM JSAUser WHERE TopicId = ?", topicId);
            // Users whose Selected is "0" are dropped; any other value, null included, keeps them.
            foreach (var user in users.Where(x => x.Selected != "0"))
            {
                user.RowId = 0;
                user.TopicId = topicId;
                // A signature on the incoming object wins; only null falls back to the stored one
                // for the same UserId, so an empty string, as DeleteSignature leaves, is kept as
                // is.
                user.SignatureFile = user.SignatureFile ?? existing.FirstOrDefault(x => x.UserId == user.UserId)?.SignatureFile;
                await _Connection.InsertAsync(user);
            }
            await MarkModified(topicId);
            return true;
        }

        /// <summary>
        /// Returns false when the user is not an attendee of this JSA; otherwise the old signature
        /// file is replaced by the new image and its name is stored on the row.
        /// </summary>
        public async Task<bool> SaveSignature(int topicId, string userId, byte[] signature)
        {
            var user = await _Connection.Table<JSAUser>().Where(x => x.TopicId == topicId && x.UserId == userId).FirstOrDefaultAsync();
            if (user == null)
                return false;

            _FileManager.Delete(user.SignatureFile);
            user.SignatureFile = _FileManager.ConvertToSavedPath(signature, FileType.Signature);
            await _Connection.UpdateAsync(user);
            await MarkModified(topicId);
            return true;
        }

        public async Task<bool> DeleteSignature(int topicId, string userId)
        {
            var user = await _Connection.Table<JSAUser>().Where(x => x.TopicId == topicId && x.UserId == userId).FirstOrDefaultAsync();
            if (user == null)
                return false;

            _FileManager.Delete(user.SignatureFile);
            user.SignatureFile = string.Empty;
            await _Connection.UpdateAsync(user);
            await MarkModified(topicId);
            return true;
        }

        public Task<List<UserGroup>> GetUserGroups() => _Connection.Table<UserGroup>().ToListAsync();

        #endregion

        #region Reference lists

        public Task<List<Hazard>> GetHazards() => _Connection.Table<Hazard>().ToListAsync();

        public Task<List<Control>> GetControls() => _Connection.Table<Control>().ToListAsync();

        public Task<List<PPE>> GetPPE() => _Connection.Table<PPE>().ToListAsync();

        public Task<List<Training>> GetTrainings() => _Connection.Table<Training>().ToListAsync();

        /// <summary>
        /// The downloaded users (not tied to a JSA), limited to the given groups when any are
        /// given.
        /// </summary>
        public async Task<List<JSAUser>> GetUsers(int topicId, int[] userGroupIds)
        {
            // Downloaded users are the JSAUser rows with TopicId 0, which keeps them apart from
            // JSA attendees.
            var users = await _Connection.Table<JSAUser>().Where(x => x.TopicId == 0).OrderBy(x => x.LastName).ToListAsync();
            if (userGroupIds == null || userGroupIds.Length == 0)
                return users;

            var references = await _Connection.Table<UserGroupCrossReference>().ToListAsync();
            // Group ids go through the cross-reference table, and user ids are compared as text:
            // UserId 42 in group 3 matches "42". A user in several of the given groups still
            // appears once.
            var userIds = references.Where(x => userGroupIds.Contains(x.GroupId)).Select(x => x.UserId.ToString()).ToList();
            return users.Where(x => userIds.Contains(x.UserId)).ToList();
        }

        public Task<bool> Save(List<Hazard> hazards) => ReplaceAll(hazards);

        public Task<bool> Save(List<Control> controls) => ReplaceAll(controls);

        public Task<bool> Save(List<PPE> ppe) => ReplaceAll(ppe);

        public Task<bool> Save(List<Training> trainings) => ReplaceAll(trainings);

        public Task<bool> Save(List<Chemical> chemicals) => ReplaceAll(chemicals);

        public Task<bool> Save(List<UserGroup> userGroups) => ReplaceAll(userGroups);

        public Task<bool> Save(List<UserGroupCrossReference> crossReferences) => ReplaceAll(crossReferences);

        /// <summary>
        /// Replaces only the rows under TopicId 0, so attendees stay; each user is reset to TopicId
        /// 0 with a cleared RowId before the bulk insert.
        /// </summary>
        public async Task<bool> Save(List<JSAUser> users)
        {
            await _Connection.ExecuteAsync("DELETE FROM JSAUser WHERE TopicId = 0");
            users.ForEach(x => { x.RowId = 0; x.TopicId = 0; });
            await _Connection.InsertAllAsync(users);
            return true;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Deletes every row and then inserts the items with their own ids; an empty list leaves
        /// the table empty.
        /// </summary>
        private async Task<bool> ReplaceAll<T>(List<T> items) where T : new()
        {
            await _Connection.DeleteAllAsync<T>();
            await _Connection.InsertAllAsync(items);
            return true;
        }

        /// <summary>
        /// Loads the whole table and returns one above the largest id, or 1 when it is empty: ids
        /// {1, 4, 9} give 10.
        /// </summary>
        private async Task<int> NextId<T>(Func<T, int> id) where T : new()
        {
            var rows = await _Connection.Table<T>().ToListAsync();
            return rows.Count == 0 ? 1 : rows.Max(id) + 1;
        }

        private Task<List<TopicSection>> GetSections(int topicId)
        {
            return _Connection.Table<TopicSection>().Where(x => x.TopicId == topicId).ToListAsync();
        }

        /// <summary>
        /// Sets the flag on the Topic row only; a topicId with no Topic row changes nothing.
        /// </summary>
        private async Task MarkModified(int topicId)
        {
            await _Connection.ExecuteAsync("UPDATE Topic SET Modified = 1 WHERE TopicId = ?", topicId);
        }

        /// <summary>
        /// Copies the task's fields and fills the hazard and control fields with 0 or null when
        /// they are missing; TaskHazardId is text on TopicTask, so 0 becomes "0".
        /// </summary>
        private static TopicTask TaskRow(TopicTask task, TaskHazard hazard, TaskHazardControl control)
        {
            return new TopicTask
            {
                TopicId = task.TopicId,
                TaskId = task.TaskId,
                Number = task.Number,
                Name = task.Name,
                HazardId = hazard?.HazardId ?? 0,
                TaskHazardId = (hazard?.TaskHazardId ?? 0).ToString(),
                Hazards = hazard?.Name,
                HazardRiskLevel = hazard?.RiskLevel ?? 0,
                HazardNotes = hazard?.Notes,
                ControlId = control?.ControlId ?? 0,
                Controls = control?.Name,
                ControlNotes = control?.Notes
            };
        }

        #endregion
    }
}
