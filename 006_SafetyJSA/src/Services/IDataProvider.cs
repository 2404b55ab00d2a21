/*
 * Declares one set of calls for a JSA and everything that hangs off it, nearly all keyed by
 * topicId: tasks, task hazards and their controls, PPE, training, chemicals, photos, attendees and
 * signatures. It also covers the reference lists those items are picked from. RestService answers
 * each call through the web service, and SqliteDatabase answers it from the local database.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyJSA.Models;

namespace SafetyJSA.Services
{
    /// <summary>
    /// Where the JSAs are read and written: the web service when online, the local database
    /// when offline.
    /// </summary>
    public interface IDataProvider
    {
        /// <summary>
        /// False for RestService and true for SqliteDatabase. The bulk list saves, DeleteAllJSAs
        /// and GetTopicsForSync do real work only in SqliteDatabase.
        /// </summary>
        bool SupportsOfflineUse { get; }

        Task<List<Topic>> GetTopics(string search, int status);
        Task<Topic> GetTopic(int topicId);
        /// <summary>
        /// Returns the JSA's id. SqliteDatabase gives new JSAs negative ids, and RestService
        /// returns what the service sends, or 0 when the call fails.
        /// </summary>
        Task<int> Save(Topic topic, int bankTopicId);
        Task<bool> Delete(int topicId);
        Task<bool> Clone(int topicId);
        Task<List<BankGroup>> GetBankGroups();
        Task<List<Topic>> GetBanks(string search, string groupId);

        Task<List<TopicTask>> GetTasks(int topicId);
        Task<int> Save(int topicId, TopicTask task);
        Task<bool> Delete(int topicId, TopicTask task);
        Task<bool> UpdateTaskNumber(int topicId, int taskId, int number);

        Task<List<TaskHazard>> GetTaskHazards(int topicId, int taskId);
        Task<int> Save(int topicId, TaskHazard hazard);
        Task<bool> Delete(int topicId, TaskHazard hazard);
        Task<int> SaveNewHazard(string hazard);

        /// <summary>
        /// SqliteDatabase looks links up by topicId and taskHazardId only; taskId and hazardId just
        /// fill in the rows for controls not yet chosen.
        /// </summary>
        Task<List<TaskHazardControl>> GetTaskHazardControls(int topicId, int taskId, int hazardId, int taskHazardId);
        Task<bool> Save(int topicId, TaskHazardControl control);
        Task<bool> Delete(int topicId, TaskHazardControl control);
        Task<int> SaveNewControl(string control);

        Task<List<TopicPPE>> GetPPE(int topicId);
        Task<bool> Save(int topicId, TopicPPE ppe);
        Task<bool> Delete(int topicId, TopicPPE ppe);

        Task<List<TopicTraining>> GetTrainings(int topicId);
        Task<bool> Save(int topicId, TopicTraining training);
        Task<bool> Delete(int topicId, TopicTraining training);

        Task<List<Chemical>> GetChemicals(int topicId, string search);
        Task<List<TopicChemical>> GetChemicals(int topicId);
        Task<bool> Save(int topicId, TopicChemical chemical);
        Task<bool> Delete(int topicId, TopicChemical chemical);

        Task<List<Photo>> GetPhotos(int topicId);
        Task<byte[]> GetPhotoBytes(string file);
        Task<int> Save(int topicId, int taskId, string description, byte[] photo);
        Task<bool> Save(int topicId, Photo photo, byte[] bytes);
        Task<bool> Delete(int topicId, Photo photo);

        Task<List<JSAUser>> GetTopicUsers(int topicId);
        Task<bool> Save(List<JSAUser> users, int topicId);
        Task<List<UserGroup>> GetUserGroups();
        Task<bool> SaveSignature(int topicId, string userId, byte[] signature);
        Task<bool> DeleteSignature(int topicId, string userId);

        Task<List<Hazard>> GetHazards();
        Task<List<Control>> GetControls();
        Task<List<PPE>> GetPPE();
        Task<List<Training>> GetTrainings();
        Task<List<JSAUser>> GetUsers(int topicId, int[] userGroupIds);

        /// <summary>
        /// These fill the offline reference lists: SqliteDatabase replaces each table whole, while
        /// RestService ignores the list and returns false.
        /// </summary>
        Task<bool> Save(List<Hazard> hazards);
        Task<bool> Save(List<Control> controls);
        Task<bool> Save(List<PPE> ppe);
        Task<bool> Save(List<Training> trainings);
        Task<bool> Save(List<Chemical> chemicals);
        Task<bool> Save(List<UserGroup> userGroups);
        Task<bool> Save(List<JSAUser> users);
        Task<bool> Save(List<UserGroupCrossReference> crossReferences);
        Task<bool> DeleteAllJSAs();
        /// <summary>
        /// SqliteDatabase returns the topics flagged Modified, and RestService returns an empty
        /// list.
        /// </summary>
        Task<List<Topic>> GetTopicsForSync();
    }
}
