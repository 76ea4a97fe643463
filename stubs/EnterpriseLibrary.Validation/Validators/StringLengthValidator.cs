// Stand-in for Enterprise Library's Validation Application Block (no registry serves it).
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    public enum RangeBoundaryType
    {
        Ignore,
        Exclusive,
        Inclusive
    }

    /// <summary>
    /// Checks that a string's length lies within the bounds; a null string counts as empty.
    /// </summary>
    public class StringLengthValidator : Validator
    {
        private readonly int _lowerBound;
        private readonly RangeBoundaryType _lowerBoundType;
        private readonly int _upperBound;
        private readonly RangeBoundaryType _upperBoundType;

        public StringLengthValidator(int lowerBound, RangeBoundaryType lowerBoundType, int upperBound, RangeBoundaryType upperBoundType, string messageTemplate)
            : base(messageTemplate, null)
        {
            _lowerBound = lowerBound;
            _lowerBoundType = lowerBoundType;
            _upperBound = upperBound;
            _upperBoundType = upperBoundType;
        }

        protected override string DefaultMessageTemplate
        {
            get { return "The length of the value must fall within the range."; }
        }

        protected override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            var length = ((string)objectToValidate ?? string.Empty).Length;
            var aboveLower = _lowerBoundType == RangeBoundaryType.Ignore
                || (_lowerBoundType == RangeBoundaryType.Inclusive ? length >= _lowerBound : length > _lowerBound);
            var belowUpper = _upperBoundType == RangeBoundaryType.Ignore
                || (_upperBoundType == RangeBoundaryType.Inclusive ? length <= _upperBound : length < _upperBound);
            if (!aboveLower || !belowUpper)
            {
                LogValidationResult(validationResults, MessageTemplate, currentTarget, key);
            }
        }
    }
}
