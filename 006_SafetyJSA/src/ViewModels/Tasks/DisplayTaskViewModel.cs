/*
 * Builds one task with its hazards from a sequence of task rows. AddHazard takes the task's
 * number, id and labelled name from the first row, then finds or creates the hazard view model
 * matching the row's HazardId and passes the row on so the control is added there. Rows sharing a
 * hazard id therefore end up in one hazard entry.
 */
using SafetyJSA.Services;
using System.Collections.ObjectModel;
using System.Linq;

namespace SafetyJSA.ViewModels.Tasks
{
    public class DisplayTaskViewModel : BaseViewModel
    {
        #region Private Variables
        private int _Number;
        private int _TaskId;
        private string _Name;

        #endregion Private Variables

        #region Public Properies

        public int Number
        {
            get { return _Number; }
            set
            {
                SetProperty(ref _Number, value);
            }
        }

        public int TaskId
        {
            get { return _TaskId; }
            set { SetProperty(ref _TaskId, value); }
        }

        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        public ObservableCollection<DisplayHazardViewModel> Hazards { get; }

        #endregion Public Properies

        #region Constructors
        public DisplayTaskViewModel(IRoutingService routing, IVariables variables)
            : base(routing, variables)
        {

            Hazards = new ObservableCollection<DisplayHazardViewModel>();

        }

        public DisplayTaskViewModel() : this(null, null) { }

        #endregion Constructors

        #region Public Functions
        public void AddHazard(Models.TopicTask task)
        {
            if (TaskId == 0)
            {
                //task details haven't been applied yet. Do that first
                Number = task.Number;
                TaskId = task.TaskId;
                // Number 2 and name "Lift" give the task label plus " (2): Lift".
                Name = LocalizationResources.AppResources.LblTask + " (" + Number + "): " + task.Name;
            }
            // Rows with hazard id 0 all share one entry, the one showing the enter-hazard prompt.
            var foundHazard = Hazards.FirstOrDefault(x => x.HazardId == task.HazardId);
            if (foundHazard == null)
            {
                foundHazard = new DisplayHazardViewModel()
                {
                    TaskId = task.TaskId
                };
                Hazards.Add(foundHazard);
            }
            // Each row reaches the hazard, which decides whether it adds a control.
            foundHazard.AddControl(task);
        }

        #endregion Public Functions
    }
}
