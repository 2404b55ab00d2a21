/*
 * Holds what a page needs to show one photo: topic, picture and task ids, file, description, task
 * text and the whole photo record. Each property is a bindable value set through SetProperty;
 * nothing here loads or saves, so whoever opens the page must fill them.
 */
using SafetyJSA.Models;
using SafetyJSA.Services;

namespace SafetyJSA.ViewModels.Photo
{
    public class DisplayPhotoViewModel : BaseViewModel
    {
        int _TopicId;
        public int TopicId
        {
            get => _TopicId;
            set => SetProperty(ref _TopicId, value);
        }

        int _PictureId;
        public int PictureId
        {
            get => _PictureId;
            set => SetProperty(ref _PictureId, value);
        }

        string _File;
        public string File
        {
            get => _File;
            set => SetProperty(ref _File, value);
        }

        string _Description;
        public string Description
        {
            get => _Description;
            set => SetProperty(ref _Description, value);
        }

        int _TaskId;
        public int TaskId
        {
            get => _TaskId;
            set => SetProperty(ref _TaskId, value);
        }

        string _Task;
        public string Task
        {
            get => _Task;
            set => SetProperty(ref _Task, value);
        }

        /// <summary>
        /// Kept alongside the separate fields; setting it does not update them, and setting them
        /// does not update it.
        /// </summary>
        Models.Photo _PhotoRecord;
        public Models.Photo PhotoRecord
        {
            get => _PhotoRecord;
            set => SetProperty(ref _PhotoRecord, value);
        }

        public DisplayPhotoViewModel(IRoutingService routing, IVariables variables) : base(routing, variables)
        {
        }

        /// <summary>
        /// Passes null routing and variables to the base constructor.
        /// </summary>
        public DisplayPhotoViewModel() : this(null, null) { }
    }
}
