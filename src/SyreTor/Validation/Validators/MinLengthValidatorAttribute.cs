/*
 * Attribute form of MinLengthValidator: DoCreateValidator builds a validator from the current
 * MinLength and ignores the target type.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace SyreTor.Validation.Validators
{
	public class MinLengthValidatorAttribute : ValidatorAttribute
	{
		public MinLengthValidatorAttribute(int minLength)
		{
			MinLength = minLength;
		}

		public int MinLength { get; set; }

		protected override Validator DoCreateValidator(Type targetType)
		{
			return new MinLengthValidator(MinLength);
		}
	}
}
