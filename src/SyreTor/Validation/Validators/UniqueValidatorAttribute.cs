/*
 * Attribute that creates a UniqueValidator closed over UniqueType, or over the owning type when
 * UniqueType is left unset.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Validator = Microsoft.Practices.EnterpriseLibrary.Validation.Validator;

namespace SyreTor.Validation.Validators
{
	public sealed class UniqueValidatorAttribute : ValidatorAttribute
	{
		public Type UniqueType
		{ get; set;}

		protected override Validator DoCreateValidator(Type targetType, Type ownerType, MemberValueAccessBuilder memberValueAccessBuilder)
		{
			var type = UniqueType ?? ownerType;
			// The chosen type must be a class with a primary-key Column property, or creating the
			// validator fails.
			return (Validator) Activator.CreateInstance(typeof (UniqueValidator<>).MakeGenericType(new[] {type}));
		}

		/// <summary>
		/// The single-argument overload returns null; only the overload that receives the owner
		/// type builds a validator.
		/// </summary>
		protected override Validator DoCreateValidator(Type targetType)
		{
			return null;
		}
	}
}
