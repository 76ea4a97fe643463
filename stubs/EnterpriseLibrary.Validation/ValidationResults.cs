// Stand-in for Enterprise Library's Validation Application Block (no registry serves it).
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// The failures that a validation found, in the order they were logged.
    /// </summary>
    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> _results = new List<ValidationResult>();

        public void AddResult(ValidationResult validationResult)
        {
            _results.Add(validationResult);
        }

        public IEnumerator<ValidationResult> GetEnumerator()
        {
            return _results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// One failure: its message, the object and key of the failing value, and who found it.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(string message, object target, string key, string tag, Validator validator)
        {
            Message = message;
            Target = target;
            Key = key;
            Tag = tag;
            Validator = validator;
        }

        public string Message { get; }
        public object Target { get; }
        public string Key { get; }
        public string Tag { get; }
        public Validator Validator { get; }
    }
}
