/*
 * Holds one control line under a hazard: the ids linking it to its task, hazard and task-hazard
 * row, its display text and its notes. The OnPropertyChanged override derives IsNotesVisible from
 * Notes, so the view shows the notes area only when there is visible text. AddControl in the
 * hazard view model builds these from task rows.
 */
using SafetyJSA.Services;

namespace SafetyJSA.ViewModels.Tasks
{
    public class DisplayControlViewModel : BaseViewModel
    {
        #region Private Variables
        private int _TaskId;
        private int _HazardId;
        private int _ControlId;
        private int _TaskHazardId;
        private string _Name;
        private string _Notes;
        /// <summary>
        /// Derived only; a direct assignment is overwritten at the next change of Notes.
        /// </summary>
        private bool _IsNotesVisible;

        #endregion Private Variables

        #region Public Properties
        public int TaskId
        {
            get { return _TaskId; }
            set { SetProperty(ref _TaskId, value); }
        }

        public int HazardId
        {
            get { return _HazardId; }
            set { SetProperty(ref _HazardId, value); }
        }

        public int ControlId
        {
            get { return _ControlId; }
            set { SetProperty(ref _ControlId, value); }
        }

        public int TaskHazardId
        {
            get { return _TaskHazardId; }
            set { SetProperty(ref _TaskHazardId, value); }
        }

        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        public string Notes
        {
            get { return _Notes; }
            set { SetProperty(ref _Notes, value); ; }
        }

        public bool IsNotesVisible
        {
            get { return _IsNotesVisible; }
            set { SetProperty(ref _IsNotesVisible, value); }
        }
        #endregion Public Properties

        #region Constructors
        public DisplayControlViewModel(IRoutingService routing,
            IVariables variables)
            : base(routing, variables)
        {

        }

        public DisplayControlViewModel() : this(null, null) { }

        #endregion Constructors

        #region Base Overrides

        protected override void OnPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            // Any change of Notes recalculates visibility; null, "" or "  " give false, and "Wear
            // gloves" gives true.
            if(propertyName == "Notes")
            {
                IsNotesVisible = !string.IsNullOrWhiteSpace(Notes);
            }
        }
        #endregion Base Overrides

    }
}
