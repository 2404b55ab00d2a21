/*
 * Groups the controls of one hazard under a task for display. AddControl is called for each task
 * row with this HazardId: the first call fills the hazard's own text, risk letter, notes and
 * visibility, and each call with a non-zero hazard adds one control. Texts are cut at the first
 * "<br>" and prefixed with localized labels, or replaced by a prompt when the id is 0.
 * IsNotesVisible follows Notes through OnPropertyChanged.
 */
using SafetyJSA.Services;
using Sri.Xamarin.Models;
using System.Collections.ObjectModel;

namespace SafetyJSA.ViewModels.Tasks
{
    public class DisplayHazardViewModel : BaseViewModel
    {
        #region Private Variables
        private int _TaskId;
        private int _HazardId;
        private string _Name;
        private string _RiskLetter;
        private string _Notes;
        private bool _IsNotesVisible;
        private bool _IsRiskLevelVisible;

        #endregion Private Variables

        #region Public Properies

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

        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        public string RiskLetter
        {
            get { return _RiskLetter; }
            set { SetProperty(ref _RiskLetter, value); }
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

        public bool IsRiskLevelVisible
        {
            get { return _IsRiskLevelVisible; }
            set { SetProperty(ref _IsRiskLevelVisible, value); }
        }
        /// <summary>
        /// Stays empty for a hazard showing the enter-hazard prompt, because rows without a hazard
        /// add no control.
        /// </summary>
        public ObservableCollection<DisplayControlViewModel> Controls { get; }
        #endregion Public Properies

        #region Constructors
        public DisplayHazardViewModel(
            IRoutingService routing,
            IVariables variables)
            : base(routing, variables)
        {
            Controls = new ObservableCollection<DisplayControlViewModel>();
        }

        public DisplayHazardViewModel() : this(null, null) { }

        #endregion Constructors

        #region Base Overrides

        protected override void OnPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Notes))
            {
                IsNotesVisible = !string.IsNullOrWhiteSpace(Notes);
            }
        }
        #endregion Base Overrides

        #region Public Functions
        public void AddControl(Models.TopicTask task)
        {
            //calc properties
            string hazardText = RemoveBrAndNotes(task.Hazards);
            // Hazard id 0 gets the prompt text; otherwise Hazards "Pinch<br>note" becomes the
            // hazard label plus ": Pinch".
            if (task.HazardId == 0)
            {
                hazardText = LocalizationResources.AppResources.LblEnterHazard;
            }
            else
            {
                hazardText = LocalizationResources.AppResources.LblHazard + ": " + hazardText;
            }
            // A row with hazard id 0 leaves HazardId at 0, so the next row is applied again and
            // overwrites these values.
            if (HazardId == 0)
            {
                //Set the calculated properties if not set for the hazard yet
                HazardId = task.HazardId;
                Name = hazardText;
                // Risk level 1 gives L, 2 gives M, and any other value, 0 included, gives H; level
                // 0 hides the letter through IsRiskLevelVisible.
                RiskLetter = (task.HazardRiskLevel == 1) ? "L" : ((task.HazardRiskLevel == 2) ? "M" : "H");
                Notes = task.HazardNotes;
                IsRiskLevelVisible = task.HazardRiskLevel == 0 ? false : true;
            }

            // Rows without a hazard add no control, so each control belongs to a real hazard.
            if(hazardText != LocalizationResources.AppResources.LblEnterHazard)
            {
                string controlText = RemoveBrAndNotes(task.Controls);
                // Control id 0 gets the enter-control prompt; otherwise the control label plus the
                // text before the first "<br>".
                if (task.ControlId == 0)
                {
                    controlText = LocalizationResources.AppResources.LblEnterControl;
                }
                else
                {
                    controlText = LocalizationResources.AppResources.LblControl + ": " + controlText;
                }
                // TaskHazardId arrives as text; null parses as 0, and other non-numeric text makes
                // int.Parse throw.
                Controls.Add(new DisplayControlViewModel()
                {
                    ControlId = task.ControlId,
                    HazardId = task.HazardId,
                    TaskId = task.TaskId,
                    TaskHazardId = int.Parse(task.TaskHazardId ?? "0"),
                    Name = controlText,
                    Notes = task.ControlNotes
                });
            }
        }
        #endregion Public Functions

        #region Private Functions
        /// <summary>
        /// Keeps the text before the first "&lt;br&gt;", so "A&lt;br&gt;B" gives "A"; text without
        /// it comes back whole, and null gives an empty string.
        /// </summary>
        private string RemoveBrAndNotes(string name)
        {
            if (name == null)
            {
                return "";
            }
            string test = name;
            if (test.Contains("<br>"))
            {
                test = test.Substring(0, test.IndexOf("<br>"));
            }
            return test;
        }
        #endregion Private Functios
    }
}
