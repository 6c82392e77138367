using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// A value a form edits, with the rules it must meet. Each rule gives an error message for a
    /// value that breaks it, or null. Validate fills Errors and IsValid; until then the value
    /// counts as valid, so an untouched form shows no errors.
    /// </summary>
    public class ValidatableObject<T> : BindableBase
    {
        private readonly Func<T, string>[] rules;
        private IReadOnlyList<string> errors = new List<string>();
        private bool isValid = true;
        private T value;

        public ValidatableObject(params Func<T, string>[] rules)
        {
            this.rules = rules;
        }

        public IReadOnlyList<string> Errors
        {
            get => errors;
            private set => SetProperty(ref errors, value);
        }

        public bool IsValid
        {
            get => isValid;
            private set => SetProperty(ref isValid, value);
        }

        public T Value
        {
            get => value;
            set => SetProperty(ref this.value, value);
        }

        public bool Validate()
        {
            Errors = rules.Select(rule => rule(Value)).Where(error => error != null).ToList();
            IsValid = Errors.Count == 0;
            return IsValid;
        }
    }
}
