/*
 * Length validator that requires at least minLength characters, inclusive; the upper bound is
 * ignored, so the 0 passed for it has no effect.
 */
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace SyreTor.Validation
{
	internal class MinLengthValidator : StringLengthValidator
	{
		public MinLengthValidator(int minLength)
			: base(minLength, RangeBoundaryType.Inclusive, 0, RangeBoundaryType.Ignore, "Input must be atleast " + minLength + " characters")
		{
		}
	}
}
