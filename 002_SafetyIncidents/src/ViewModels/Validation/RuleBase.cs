/*
 * Base for validation rules that tie a pass/fail check to a property name and an error message.
 * The constructor throws ArgumentException when either is null or empty, with a message built from
 * localized text, so every rule that is constructed carries a usable name and message.
 */
using System;
using SafetyIncidents.LocalizationResources;

namespace SafetyIncidents.ViewModels.Validation
{
    public abstract class RuleBase<T>
    {
        /// <summary>
        /// RuleCollection treats false as a failure and reports this rule's ErrorMessage.
        /// </summary>
        public abstract bool Apply(T obj);

        public string PropertyName { get; }
        public string ErrorMessage { get; }

        protected RuleBase(string propertyName, string errorMessage)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException($"'propertyName' {AppResources.TxtExceptionNullOrEmpty}", nameof(propertyName));
            }

            if (string.IsNullOrEmpty(errorMessage))
            {
                throw new ArgumentException($"'errorMessage' {AppResources.TxtExceptionNullOrEmpty}", nameof(errorMessage));
            }

            PropertyName = propertyName;
            ErrorMessage = errorMessage;
        }
    }
}
