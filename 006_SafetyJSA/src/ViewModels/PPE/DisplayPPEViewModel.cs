/*
 * Holds the sequence number and name of one PPE entry as bindable properties; each setter goes
 * through SetProperty so bound views are notified. It has no commands or loading logic and takes
 * its services only to hand them to the base class.
 */
using SafetyJSA.Services;

namespace SafetyJSA.ViewModels.PPE
{
    public class DisplayPPEViewModel : BaseViewModel
    {
        #region Private Variables

        private int _SequenceNumber;
        private string _Name;

        #endregion Private Variables

        #region Public Properies

        public int SequenceNumber
        {
            get { return _SequenceNumber; }
            set { SetProperty(ref _SequenceNumber, value); }
        }

        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        #endregion Public Properies

        #region Constructors

        public DisplayPPEViewModel(IRoutingService routing, IVariables variables)
            : base(routing, variables)
        {

        }

        public DisplayPPEViewModel() : this(null, null) { }

        #endregion Constructors
    }
}
