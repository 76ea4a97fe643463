/*
 * Length validator that accepts strings of 0 to maxLength characters, both ends inclusive; with
 * maxLength 5, "hello" passes and "hello!" fails.
 */
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace SyreTor.Validation
{
	internal class MaxLengthValidator : StringLengthValidator
	{
		public MaxLengthValidator(int maxLength) : base(0, RangeBoundaryType.Inclusive, maxLength, RangeBoundaryType.Inclusive,
		                                                "Input cannot exceed " + maxLength + " characters")
		{
		}
	}
}
