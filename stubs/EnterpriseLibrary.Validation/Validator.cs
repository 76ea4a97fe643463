// Stand-in for Enterprise Library's Validation Application Block (no registry serves it).
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// Checks a value and logs a ValidationResult for each failure.
    /// </summary>
    public abstract class Validator
    {
        private string _messageTemplate;

        protected Validator(string messageTemplate, string tag)
        {
            _messageTemplate = messageTemplate;
            Tag = tag;
        }

        /// <summary>
        /// The template given at construction, else the validator's default.
        /// </summary>
        public string MessageTemplate
        {
            get { return _messageTemplate ?? DefaultMessageTemplate; }
            set { _messageTemplate = value; }
        }

        public string Tag { get; }

        protected abstract string DefaultMessageTemplate { get; }

        /// <summary>
        /// Checks objectToValidate, the value found under key on currentTarget.
        /// </summary>
        protected abstract void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults);

        protected void LogValidationResult(ValidationResults validationResults, string message, object target, string key)
        {
            validationResults.AddResult(new ValidationResult(message, target, key, Tag, this));
        }

        /// <summary>
        /// Validates target as a whole, with no key.
        /// </summary>
        public ValidationResults Validate(object target)
        {
            var results = new ValidationResults();
            DoValidate(target, target, string.Empty, results);
            return results;
        }

        internal void Validate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            DoValidate(objectToValidate, currentTarget, key, validationResults);
        }
    }
}
