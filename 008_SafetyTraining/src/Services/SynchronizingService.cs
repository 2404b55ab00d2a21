/*
 * Synchronizes meetings between two data providers, a local database and a remote service, and
 * reports each step as a localized message through the Progress event. Downloading takes open
 * meetings from the service, saves their files locally, stores the meetings and then their
 * attendees with signature files. Uploading sends one local meeting with its photo, attendance and
 * signatures. It clears the meeting's Modified flag only when all of these succeed. Each provider
 * and file call goes through a Try wrapper that turns an exception into false, an empty list, an
 * empty string or null, so one failed call does not abort a run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SafetyTraining.Models;
using SafetyTraining.Views;
using Xamarin.Forms.Internals;
using System.IO;
using SafetyTraining.LocalizationResources;

namespace SafetyTraining.Services
{
    public class SynchronizingService
    {
        private readonly IDataProvider _Database;
        /// <summary>
        /// Both fields have the same interface; only the constructor argument order decides which
        /// one is the local store and which is the remote service.
        /// </summary>
        private readonly IDataProvider _Service;
        private readonly IFileManager _FileManager;

        /// <summary>
        /// Raised inside the running sync method for each step; with no subscriber the messages are
        /// dropped.
        /// </summary>
        public event EventHandler<SynchronizingProgressEventArgs> Progress;

        public SynchronizingService(IDataProvider database,
                                    IDataProvider service,
                                    IFileManager fileManager)
        {
            _Database = database;
            _Service = service;
            _FileManager = fileManager;
        }

        public async Task ClearAllLocalData()
        {
            OnProgress(AppResources.LogCClearingData);
            // Files are deleted first, then attendee rows, then meetings; each table is dropped
            // and recreated by the local provider. Exceptions are not caught here.
            _FileManager.DeleteAll();
            await _Database.DeleteAllEventUsers();
            await _Database.DeleteAllEvents();
        }

        public async Task DownloadScheduledMeetings()
        {
            var meetings = await TryToGetMeetingsFromService();
            // A service exception already turns into an empty list; the null check covers a
            // provider that returns null.
            if (meetings == null || !meetings.Any())
                return;

            // Only meetings with Status "O" are downloaded; other meetings are ignored and any
            // local copies are left as they are.
            var pendingMeetings = meetings.Where(x => x.Status == "O").ToList();
            foreach (var meeting in pendingMeetings)
            {
                OnProgress(AppResources.LogDownloadingFiles + " " + meeting.Title);

                // Each remote reference is replaced by the local saved path, or by an empty string
                // when the reference is blank or the save throws, before the meeting is stored.
                meeting.PictureFile = await DownloadPhoto(meeting.PictureFile);
                meeting.FileName = await DownloadPdf(meeting.FileName);
                meeting.SpanishFileName = await DownloadPdf(meeting.SpanishFileName);
                // Zero marks the local copy as matching the service, the same value UploadMeeting
                // sets after a full upload.
                meeting.Modified = 0;
                var completed = await TryToSaveMeetingInDatabase(meeting);
                // A failed save is only reported; attendees for that meeting are still fetched and
                // saved.
                if (!completed)
                    OnProgress(AppResources.LogFailedSaveMeeting + " " + meeting.Title + ".");

                OnProgress(AppResources.LogDownloadingAttendees);

                var attendees = await TryToGetAttendanceFromService(meeting);
                // The wrapper returns an empty list on failure, so this loop then has nothing to
                // do.
                foreach (var attendee in attendees)
                {
                    attendee.SignatureFile = await DownloadSignature(attendee.SignatureFile);
                }

                // The result is not checked; attendees are inserted under this meeting's id.
                await TrytoSaveAttendanceInDatabase(meeting, attendees);
            }
            // Sent once after all pending meetings, even when some of them failed.
            OnProgress(AppResources.LogDownloadComplete);
        }

        /// <summary>
        /// upload changes for meeting, it's attendants and signatures
        /// </summary>
        public async Task UploadMeeting(int trainingEventId)
        {
            var meeting = await TryToGetMeetingFromDatabase(trainingEventId);
            // An unknown id or a read error ends the upload before any progress message is sent.
            if (meeting == null)
                return;

            OnProgress(AppResources.LogUploadingMeeting + " '" + meeting.Title + "'...");

            // The result is recorded, and the later steps still run even when the meeting upload
            // failed.
            var allUploaded = await TryToSaveMeetingInService(meeting);

            if (!String.IsNullOrWhiteSpace(meeting.PictureFile))
            {
                var fullPhotoPath = _FileManager.ConvertToFullPath(meeting.PictureFile);
                var exists = File.Exists(fullPhotoPath);
                // A photo whose file is missing is skipped and does not count as a failure.
                if (exists)
                {
                    OnProgress(AppResources.LogUploadingPhoto);

                    // Because of &=, allUploaded stays false once any step has failed.
                    allUploaded &= await TryToSavePhotoInService(trainingEventId, fullPhotoPath);
                }
            }

            // Empty when the database read fails, so the steps below still run.
            var allUsers = await TryToGetAttendanceFromDatabase(trainingEventId);

            OnProgress(AppResources.LogUploadingAttendanceRecor);

            // Attendance is sent even when the list came back empty.
            allUploaded &= await TryToSaveAttendanceInService(trainingEventId, allUsers);

            // Only users with a signature path are considered; as with the photo, a missing file
            // is skipped without failing the upload.
            var usersWithSignature = allUsers.Where(x => !String.IsNullOrWhiteSpace(x.SignatureFile));
            foreach (var user in usersWithSignature)
            {
                var localFilePath = _FileManager.ConvertToFullPath(user.SignatureFile);
                var exists = File.Exists(localFilePath);
                if (exists)
                {
                    // The message ends with the user's id, e.g. " 42...".
                    OnProgress(AppResources.LogUploadingSignatureUser + 
                               string.Format(" {0}...", user.TrainingUserId));

                    allUploaded &= await TryToSaveSignatureInService(trainingEventId, user, localFilePath);
                }
            }

            OnProgress(AppResources.LogFinishingUpload);

            // Modified is cleared only after every upload step has been tried, and only when all
            // of them succeeded.
            if (!allUploaded)
                return;
            meeting.Modified = 0;
            // Saved back to the local database; the result of this save is not checked.
            await TryToSaveMeetingInDatabase(meeting);
        }

        private async Task<string> DownloadPhoto(string photoUrl)
        {
            // A blank reference returns an empty string at once without calling the file manager;
            // the PDF and signature helpers below follow the same rule.
            if (String.IsNullOrWhiteSpace(photoUrl))
                return string.Empty;

            return await TryToSaveFileInFileManager(photoUrl, FileType.Photo);
        }

        private async Task<string> DownloadPdf(string pdfUrl)
        {
            if (String.IsNullOrWhiteSpace(pdfUrl))
                return string.Empty;

            return await TryToSaveFileInFileManager(pdfUrl, FileType.Pdf);
        }

        private async Task<string> DownloadSignature(string signatureUrl)
        {
            if (String.IsNullOrWhiteSpace(signatureUrl))
                return string.Empty;

            return await TryToSaveFileInFileManager(signatureUrl, FileType.Signature);
        }

        private void OnProgress(string message)
        {
            // The null-conditional call skips raising the event when nothing is subscribed.
            Progress?.Invoke(this, new SynchronizingProgressEventArgs(message));
        }

        private async Task<bool> TrytoSaveAttendanceInDatabase(TrainingEvent meeting, System.Collections.Generic.List<EventUser> attendees)
        {
            try
            {
                // Exceptions become false.
                return await _Database.Save(meeting.TrainingEventId, attendees);
            }
            catch
            {
                return false;
            }
        }

        private async Task<System.Collections.Generic.List<EventUser>> TryToGetAttendanceFromService(TrainingEvent meeting)
        {
            try
            {
                return await _Service.GetAttendance(meeting.TrainingEventId);
            }
            catch
            {
                // The empty list on failure lets the caller's signature loop run with nothing to
                // do.
                return new System.Collections.Generic.List<EventUser>();
            }
        }

        private async Task<System.Collections.Generic.List<TrainingEvent>> TryToGetMeetingsFromService()
        {
            try
            {
                // Requests events including unsent ones; any exception gives an empty list, which
                // ends the download early.
                return await _Service.GetTrainingEvents(true);
            }
            catch
            {
                return new System.Collections.Generic.List<TrainingEvent>();
            }
        }

        private async Task<string> TryToSaveFileInFileManager(string url, FileType fileType)
        {
            try
            {
                // Returns the path the file manager reports for the url; an exception gives the
                // same empty string as a blank url.
                return await _FileManager.ConvertToSavedPath(url, fileType);
            }
            catch
            {
                return string.Empty;
            }
        }

        private async Task<bool> TryToSaveMeetingInDatabase(TrainingEvent meeting)
        {
            try
            {
                // An empty group list is passed; an exception becomes false.
                return await _Database.SaveEvent(meeting, new System.Collections.Generic.List<string>());
            }
            catch
            {
                return false;
            }
        }

        private async Task<bool> TryToSaveSignatureInService(int trainingEventId, EventUser user, string localFilePath)
        {
            try
            {
                // The whole signature file is read into memory; a read error counts as a failed
                // upload, the same as a service error.
                return await _Service.SaveSignature(trainingEventId, user.TrainingUserId, File.ReadAllBytes(localFilePath));
            }
            catch
            {
                return false;
            }
        }

        private async Task<bool> TryToSaveAttendanceInService(int trainingEventId, System.Collections.Generic.List<EventUser> allUsers)
        {
            try
            {
                // Sends all users in one call; an exception becomes false.
                return await _Service.Save(trainingEventId, allUsers);
            }
            catch
            {
                return false;
            }
        }

        private async Task<System.Collections.Generic.List<EventUser>> TryToGetAttendanceFromDatabase(int trainingEventId)
        {
            try
            {
                // Returns an empty list on failure, which UploadMeeting relies on to keep going.
                return await _Database.GetAttendance(trainingEventId);
            }
            catch
            {
                return new System.Collections.Generic.List<EventUser>();
            }
        }

        private async Task<bool> TryToSavePhotoInService(int trainingEventId, string localFilePath)
        {
            try
            {
                // The photo is read fully into memory; a read or service error becomes false.
                return await _Service.SavePhoto(trainingEventId, File.ReadAllBytes(localFilePath));
            }
            catch
            {
                return false;
            }
        }

        private async Task<bool> TryToSaveMeetingInService(TrainingEvent meeting)
        {
            try
            {
                // An empty group list is passed; an exception becomes false.
                return await _Service.SaveEvent(meeting, new System.Collections.Generic.List<string>());
            }
            catch
            {
                return false;
            }
        }

        private async Task<TrainingEvent> TryToGetMeetingFromDatabase(int trainingEventId)
        {
            try
            {
                var all = await _Database.GetTrainingEvents(true);
                // Loads every local meeting and takes the first with a matching id; null when none
                // match or when loading throws.
                return all.FirstOrDefault(x => x.TrainingEventId == trainingEventId);
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Carries one progress message to Progress subscribers.
    /// </summary>
    public class SynchronizingProgressEventArgs : EventArgs
    {
        public String Message { get; }

        public SynchronizingProgressEventArgs(String message)
        {
            Message = message;
        }
    }
}
