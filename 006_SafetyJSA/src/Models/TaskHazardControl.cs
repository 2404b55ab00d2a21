using System.ComponentModel;
using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A control as offered for a task's hazard; TaskHazardControlId is not 0 when it is attached.
    /// </summary>
    public class TaskHazardControl : INotifyPropertyChanged
    {
        bool _IsSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int RowId { get; set; }

        public int TopicId { get; set; }

        public int TaskId { get; set; }

        public int HazardId { get; set; }

        public int TaskHazardId { get; set; }

        public int ControlId { get; set; }

        public int TaskHazardControlId { get; set; }

        public string Name { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Raises PropertyChanged, so the notes shown for a selected row follow it.
        /// </summary>
        [Ignore]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected))); }
        }
    }
}
