/*
 * Attribute form of MaxLengthValidator: DoCreateValidator builds a validator from the current
 * MaxLength and ignores the target type.
 */
using System.Dynamic;

namespace SyreTor.Validation.Validators
{
	using System;
	using Microsoft.Practices.EnterpriseLibrary.Validation;
	using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

	public class MaxLengthValidatorAttribute : ValidatorAttribute
	{
		public MaxLengthValidatorAttribute(int maxLength)
		{
			MaxLength = maxLength;
		}

		public int MaxLength { get; set; }

		protected override Validator DoCreateValidator(Type targetType)
		{
			return new MaxLengthValidator(MaxLength);
		}
	}
}
