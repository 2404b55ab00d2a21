/*
 * Base of every incident section: it holds the incident, account settings and rest service a
 * section works on. It declares the title, sort order, incident-type filter and Load/Unload steps
 * that each section supplies, and it raises property changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyIncidents.Models;
using SafetyIncidents.Services;

namespace SafetyIncidents.ViewModels.Sections
{
    public abstract class SectionBase: INotifyPropertyChanged
    {
        public abstract int SortOrder { get; }
        public abstract string Title { get; }
        public abstract Task Load();
        public abstract Task Unload();
        public abstract bool AppliesTo(IncidentType type);
        public Incident Incident { get; }
        public AccountSettings AccountSettings { get; }
        protected IRestService RestService { get; }

        protected SectionBase(Incident incident, AccountSettings accountSettings, IRestService restService)
        {
            Incident = incident;
            AccountSettings = accountSettings;
            RestService = restService;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            // Equal values, judged by the default comparer of T, store nothing, raise no event and
            // return false.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            // onChanged runs after the new value is stored and before PropertyChanged is raised.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion INotifyPropertyChanged

        #region INotifyDataErrorInfo

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        #endregion INotifyDataErrorInfo

        /// <summary>
        /// Virtual so that a section can react to its own changes, as the photo sections do for
        /// CurrentPhotoIndex.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
