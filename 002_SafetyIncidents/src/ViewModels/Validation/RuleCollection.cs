/*
 * Holds validation rules for one type and runs them to collect the error messages of every rule
 * that fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SafetyIncidents.ViewModels.Validation
{
    public class RuleCollection<T> : Collection<RuleBase<T>>
    {
        /// <summary>
        /// Shortcut that wraps the function in a DelegateRule, so the name and message checks of
        /// RuleBase apply here too.
        /// </summary>
        public void Add(string propertyName, string errorMessage, Func<T, bool> validator)
        {
            Add(new DelegateRule<T>(propertyName, errorMessage, validator));
        }

        public IEnumerable<string> Apply(T obj) => Apply(obj, null);

        /// <summary>
        /// A null or whitespace propertyName runs every rule; otherwise only rules whose
        /// PropertyName equals it exactly, compared ordinally and with case, are run. Messages come
        /// back in rule order, and an empty list means all selected rules passed. For example, with
        /// rules for "Name" and "Email", Apply(obj, "Email") runs only the Email rule.
        /// </summary>
        public IEnumerable<string> Apply(T obj, string propertyName)
        {
            List<string> errors = new List<string>();

            foreach (var validator in this)
            {
                if (string.IsNullOrWhiteSpace(propertyName) ||
                    validator.PropertyName.Equals(propertyName))
                {
                    if (!validator.Apply(obj))
                    {
                        errors.Add(validator.ErrorMessage);
                    }
                }
            }

            return errors;
        }
    }
}
