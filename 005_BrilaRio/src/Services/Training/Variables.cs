using System;
using Xamarin.Essentials;
using SafetyTraining;

namespace BrilaRio.Services.Training
{
    /// <summary>
    /// The Training module's settings (SafetyTraining.Variables, "Training_" keys) as the launcher
    /// runs them: the unified app.
    /// </summary>
    public class Variables : SafetyTraining.Variables
    {
        private const string _JobStat = "Training_online";

        public override int SelectedApp => 2;

        public string JobStat
        {
            get => Preferences.Get(_JobStat, "");
            set => Preferences.Set(_JobStat, value);
        }
    }
}
