using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SafetyJSA.LocalizationResources;
using SafetyJSA.Models;

namespace SafetyJSA.Services
{
    /// <summary>
    /// Copies one JSA, with its tasks, hazards, controls, PPE, training, chemicals, photos,
    /// attendees and signatures, between the web service and the local database.
    /// </summary>
    public class SynchronizingService
    {
        private readonly IDataProvider _Database;
        private readonly IDataProvider _Service;

        /// <summary>
        /// Raised for each step of a download or upload with a localized message.
        /// </summary>
        public event EventHandler<SynchronizingProgressEventArgs> Progress;

        public SynchronizingService(IDataProvider database, IDataProvider service)
        {
            _Database = database;
            _Service = service;
        }

        /// <summary>
        /// Stores the service's copy of the JSA in the database under the same ids, in place of the
        /// stored copy. When the service gives no JSA, the stored copy is kept.
        /// </summary>
        public async Task DownloadJSA(int topicId)
        {
            var topic = await _Service.GetTopic(topicId);
            if (topic == null)
                return;
            // Deleted first, so the fresh copy replaces the stored one instead of sitting beside it.
            await _Database.Delete(topicId);

            OnProgress($"{AppResources.LogDownloading} {topic.Name}...");
            // A freshly downloaded JSA counts as unchanged locally.
            topic.Modified = 0;
            await _Database.Save(topic, 0);

            var tasks = await _Service.GetTasks(topicId) ?? new List<TopicTask>();
            foreach (var task in tasks.GroupBy(x => x.TaskId).Select(x => x.First()))
            {
                await _Database.Save(topicId, task);

                var hazards = await _Service.GetTaskHazards(topicId, task.TaskId) ?? new List<TaskHazard>();
                foreach (var hazard in hazards.Where(x => x.TaskHazardId != 0))
                {
                    hazard.TaskId = task.TaskId;
                    await _Database.Save(topicId, hazard);

                    var controls = await _Service.GetTaskHazardControls(topicId, task.TaskId, hazard.HazardId, hazard.TaskHazardId) ?? new List<TaskHazardControl>();
                    foreach (var control in controls.Where(x => x.TaskHazardControlId != 0))
                    {
                        await _Database.Save(topicId, control);
                    }
                }
            }

            foreach (var ppe in (await _Service.GetPPE(topicId) ?? new List<TopicPPE>()).Where(x => x.TopicReqPPEId != 0))
                await _Database.Save(topicId, ppe);

            foreach (var training in (await _Service.GetTrainings(topicId) ?? new List<TopicTraining>()).Where(x => x.TopicReqTrainingId != 0))
                await _Database.Save(topicId, training);

            foreach (var chemical in (await _Service.GetChemicals(topicId) ?? new List<TopicChemical>()).Where(x => x.TopicChemicalId != 0))
                await _Database.Save(topicId, chemical);

            foreach (var photo in await _Service.GetPhotos(topicId) ?? new List<Photo>())
                await _Database.Save(topicId, photo, await _Service.GetPhotoBytes(photo.File));

            var users = await _Service.GetTopicUsers(topicId) ?? new List<JSAUser>();
            await _Database.Save(users, topicId);
            foreach (var user in users.Where(x => !string.IsNullOrWhiteSpace(x.SignatureFile)))
                await _Database.SaveSignature(topicId, user.UserId, await _Service.GetPhotoBytes(user.SignatureFile));
            // Saving the parts marked it modified: saved again, it counts as unchanged.
            await _Database.Save(topic, 0);

            OnProgress(AppResources.LogDownloadComplete);
        }

        /// <summary>
        /// Sends the local copy of the JSA to the service and returns the id the service keeps it
        /// under. What was deleted locally is deleted from the service's copy, and its tasks take
        /// the local order. A JSA made offline (a local id below zero) goes up as a new JSA and
        /// its local copy is deleted.
        /// </summary>
        public async Task<int> UploadJSA(int topicId)
        {
            var topic = await _Database.GetTopic(topicId);
            if (topic == null)
                return topicId;

            OnProgress($"{AppResources.BusyMessageSyncingJSA} {topic.Name}...");
            if (topic.TopicId < 0)
                topic.TopicId = 0;
            int serviceTopicId = await _Service.Save(topic, 0);
            if (serviceTopicId == 0)
                serviceTopicId = topicId;

            // The local lists hold every hazard, control, PPE item and training, with id 0 for what the
            // JSA does not link: only the links go up, under the service's id for the same item, or
            // 0 (a new row) for what was added offline under a local id.
            var serviceTasks = (await _Service.GetTasks(serviceTopicId) ?? new List<TopicTask>()).GroupBy(x => x.TaskId).Select(x => x.First()).ToList();
            var tasks = (await _Database.GetTasks(topicId) ?? new List<TopicTask>()).GroupBy(x => x.TaskId).Select(x => x.First()).ToList();
            foreach (var task in Missing(serviceTasks, tasks, x => x.TaskId))
                await _Service.Delete(serviceTopicId, task);
            var serviceTaskIds = new Dictionary<int, int>();
            var order = new List<int>();
            foreach (var task in tasks)
            {
                int localTaskId = task.TaskId;
                task.TaskId = serviceTasks.Any(x => x.TaskId == localTaskId) ? localTaskId : 0;
                int serviceTaskId = serviceTaskIds[localTaskId] = await _Service.Save(serviceTopicId, task);
                order.Add(serviceTaskId);
                var serviceHazards = (await _Service.GetTaskHazards(serviceTopicId, serviceTaskId) ?? new List<TaskHazard>()).Where(x => x.TaskHazardId != 0).ToList();
                var hazards = (await _Database.GetTaskHazards(topicId, localTaskId) ?? new List<TaskHazard>()).Where(x => x.TaskHazardId != 0).ToList();
                foreach (var hazard in Missing(serviceHazards, hazards, x => x.HazardId))
                    await _Service.Delete(serviceTopicId, hazard);
                foreach (var hazard in hazards)
                {
                    int localTaskHazardId = hazard.TaskHazardId;
                    hazard.TaskId = serviceTaskId;
                    hazard.TaskHazardId = serviceHazards.FirstOrDefault(x => x.HazardId == hazard.HazardId)?.TaskHazardId ?? 0;
                    int serviceTaskHazardId = await _Service.Save(serviceTopicId, hazard);
                    var serviceControls = (await _Service.GetTaskHazardControls(serviceTopicId, serviceTaskId, hazard.HazardId, serviceTaskHazardId) ?? new List<TaskHazardControl>()).Where(x => x.TaskHazardControlId != 0).ToList();
                    var controls = (await _Database.GetTaskHazardControls(topicId, localTaskId, hazard.HazardId, localTaskHazardId) ?? new List<TaskHazardControl>()).Where(x => x.TaskHazardControlId != 0).ToList();
                    foreach (var control in Missing(serviceControls, controls, x => x.ControlId))
                        await _Service.Delete(serviceTopicId, control);
                    foreach (var control in controls)
                    {
                        control.TaskId = serviceTaskId;
                        control.TaskHazardId = serviceTaskHazardId;
                        control.TaskHazardControlId = serviceControls.FirstOrDefault(x => x.ControlId == control.ControlId)?.TaskHazardControlId ?? 0;
                        await _Service.Save(serviceTopicId, control);
                    }
                }
            }

            // The service numbers the tasks from 1: each task takes its local place, swapping with
            // the task that held it.
            var numbers = (await _Service.GetTasks(serviceTopicId) ?? new List<TopicTask>()).GroupBy(x => x.TaskId).ToDictionary(x => x.Key, x => x.First().Number);
            for (int number = 1; number <= order.Count; number++)
            {
                int serviceTaskId = order[number - 1];
                if (!numbers.TryGetValue(serviceTaskId, out int current) || current == number)
                    continue;
                var other = numbers.FirstOrDefault(x => x.Value == number);
                numbers[other.Key] = current;
                numbers[serviceTaskId] = number;
                await _Service.UpdateTaskNumber(serviceTopicId, serviceTaskId, number);
            }

            var servicePPE = (await _Service.GetPPE(serviceTopicId) ?? new List<TopicPPE>()).Where(x => x.TopicReqPPEId != 0).ToList();
            var ppes = (await _Database.GetPPE(topicId) ?? new List<TopicPPE>()).Where(x => x.TopicReqPPEId != 0).ToList();
            foreach (var ppe in Missing(servicePPE, ppes, x => x.PPEId))
                await _Service.Delete(serviceTopicId, ppe);
            foreach (var ppe in ppes)
            {
                ppe.TopicReqPPEId = servicePPE.FirstOrDefault(x => x.PPEId == ppe.PPEId)?.TopicReqPPEId ?? 0;
                await _Service.Save(serviceTopicId, ppe);
            }

            var serviceTrainings = (await _Service.GetTrainings(serviceTopicId) ?? new List<TopicTraining>()).Where(x => x.TopicReqTrainingId != 0).ToList();
            var trainings = (await _Database.GetTrainings(topicId) ?? new List<TopicTraining>()).Where(x => x.TopicReqTrainingId != 0).ToList();
            foreach (var training in Missing(serviceTrainings, trainings, x => x.TrainingId))
                await _Service.Delete(serviceTopicId, training);
            foreach (var training in trainings)
            {
                training.TopicReqTrainingId = serviceTrainings.FirstOrDefault(x => x.TrainingId == training.TrainingId)?.TopicReqTrainingId ?? 0;
                await _Service.Save(serviceTopicId, training);
            }

            var chemicals = await _Database.GetChemicals(topicId) ?? new List<TopicChemical>();
            foreach (var chemical in Missing(await _Service.GetChemicals(serviceTopicId) ?? new List<TopicChemical>(), chemicals, x => x.ChemicalId))
                await _Service.Delete(serviceTopicId, chemical);
            foreach (var chemical in chemicals)
                await _Service.Save(serviceTopicId, chemical);

            // Only photos added or edited offline (Modified) go up: an edit updates the service's photo.
            var servicePhotos = await _Service.GetPhotos(serviceTopicId) ?? new List<Photo>();
            var photos = await _Database.GetPhotos(topicId) ?? new List<Photo>();
            foreach (var photo in Missing(servicePhotos, photos, x => x.PictureId))
                await _Service.Delete(serviceTopicId, photo);
            foreach (var photo in photos.Where(x => x.Modified == 1))
            {
                photo.TaskId = serviceTaskIds.TryGetValue(photo.TaskId, out var serviceTaskId) ? serviceTaskId : photo.TaskId;
                var bytes = await _Database.GetPhotoBytes(photo.File);
                if (servicePhotos.Any(x => x.PictureId == photo.PictureId))
                    await _Service.Save(serviceTopicId, photo, bytes);
                else
                    await _Service.Save(serviceTopicId, photo.TaskId, photo.Description, bytes);
            }

            var users = await _Database.GetTopicUsers(topicId) ?? new List<JSAUser>();
            await _Service.Save(users, serviceTopicId);
            foreach (var user in users.Where(x => !string.IsNullOrWhiteSpace(x.SignatureFile)))
                await _Service.SaveSignature(serviceTopicId, user.UserId, await _Database.GetPhotoBytes(user.SignatureFile));

            if (serviceTopicId != topicId)
                await _Database.Delete(topicId);

            OnProgress(AppResources.TitleSyncComplete);
            return serviceTopicId;
        }

        /// <summary>
        /// The service's items that the local copy no longer has.
        /// </summary>
        private static IEnumerable<T> Missing<T, TKey>(List<T> serviceItems, List<T> localItems, Func<T, TKey> key)
        {
            return serviceItems.Where(x => !localItems.Select(key).Contains(key(x))).ToList();
        }

        private void OnProgress(string message)
        {
            Progress?.Invoke(this, new SynchronizingProgressEventArgs(message));
        }
    }

    /// <summary>
    /// Carries one progress message for the Progress event.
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
