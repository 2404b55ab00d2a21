/*
 * Wraps a supplied function as a validation rule; Apply returns whatever the function returns, and
 * true means the value passes.
 */
using System;

namespace SafetyIncidents.ViewModels.Validation
{
    public class DelegateRule<T> : RuleBase<T>
    {
        public Func<T, bool> Validator { get; }

        public DelegateRule(string propertyName, string errorMessage, Func<T, bool> validator)
            : base(propertyName, errorMessage)
        {
            Validator = validator;
        }

        public override bool Apply(T obj)
        {
            return Validator(obj);
        }
    }
}
