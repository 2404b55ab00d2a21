/*
 * Contract shared by the interchangeable data sources, so callers can switch between them without
 * changing their own code. Reads return lists of models or raw bytes; creates, saves, updates and
 * deletes report success as a bool. Meetings are addressed by their trainingEventId throughout,
 * and per-attendee calls add the user id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyTraining.Models;

namespace SafetyTraining.Services
{
    /// <summary>
    /// Where meetings, attendance, signatures and photos come from: the server (RestService) while
    /// online, the local database (SqliteDatabase) while offline.
    /// </summary>
    public interface IDataProvider
    {
        bool SupportsOfflineUse { get; }

        Task<byte[]> GetPhotoBytes(String filePath);
        Task<List<TrainingEvent>> GetTrainingEvents(bool includeUnsent);
        Task<List<Industry>> GetIndustries();
        Task<List<Category>> GetCategories(int industryId);
        Task<List<ToolBoxTalk>> GetToolBoxTalks(int industryId, int categoryId, string searchTerms);
        Task<List<UserGroup>> GetUserGroups(int trainingEventId);
        /// <summary>
        /// Takes the meeting's fields one by one rather than a TrainingEvent. The
        /// selectedEmployeeGroups list holds the chosen groups as strings.
        /// </summary>
        Task<bool> CreateMeeting(string title, string description, int toolBoxTalkId, DateTime meetingDate, string location,
                                 string project, string notes, List<string> selectedEmployeeGroups, string divison, string community);
        Task<List<EventUser>> GetAttendance(int trainingEventId);
        /// <summary>
        /// Save and Update take the same arguments: the meeting id and its full attendance list.
        /// </summary>
        Task<bool> Save(int trainingEventId, List<EventUser> attendance);
        Task<bool> Update(int trainingEventId, List<EventUser> attendance);
        Task<List<EventUser>> GetSignatures(int trainingEventId);
        /// <summary>
        /// Signatures and photos move as byte arrays; a signature is keyed by meeting and user, a
        /// photo by meeting alone.
        /// </summary>
        Task<bool> SaveSignature(int trainingEventId, int userId, byte[] signature);
        Task<bool> DeleteSignature(int trainingEventId, int userId);
        Task<bool> SavePhoto(int trainingEventId, byte[] photo);
        Task<bool> DeletePhoto(int trainingEventId);
        Task<bool> DeleteEvent(int trainingEventId);
        Task<bool> SaveEvent(TrainingEvent trainingEvent, List<string> employeeGroups);
        /// <summary>
        /// These two calls take no id and cover every meeting or every attendee record the provider
        /// holds.
        /// </summary>
        Task<bool> DeleteAllEvents();
        Task<bool> DeleteAllEventUsers();
    }
}
