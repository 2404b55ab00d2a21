/*
 * Holds one training's sequence number and name as bindable properties set through SetProperty. It
 * loads no data and performs no navigation.
 */
using SafetyJSA.Models;
using SafetyJSA.Services;

namespace SafetyJSA.ViewModels.Training
{
    public class DisplayTrainingViewModel : BaseViewModel
    {
        int _SequenceNumber;
        public int SequenceNumber
        {
            get { return _SequenceNumber; }
            set { SetProperty(ref _SequenceNumber, value); }
        }

        string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        /// <summary>
        /// Both arguments go straight to BaseViewModel. The parameterless constructor passes null
        /// for each.
        /// </summary>
        public DisplayTrainingViewModel(IRoutingService routing, IVariables variables)
            : base(routing, variables) { }

        // Default constructor for runtime instantiation
        public DisplayTrainingViewModel()
            : this(null, null) { }

    }
}
