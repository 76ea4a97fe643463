using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using SyreTor.Mapping;
using SyreTor.Reflection;

namespace SyreTor.Validation
{
	/// <summary>
	/// This is a static class that simplifies Validation with PEL
	/// It includes conveniences methods for validating using only twp elements ie..
	///
	/// 	EntLibValidation.Validate(target)
	///
	/// No need to mess with the Factory, or any other element.
	/// Note: This method assumes that all entites are suffixed with their inner type. ie.. FunctionInstance, FunctionInstanceValidationMetadata, etc
	/// </summary>
	public static class EntLibValidation
	{
		/// <summary>
		/// This method is responsible for validating an entity by using the MetaData Validation Class
		/// </summary>
		/// <param name="target">Object needing to be Validated.</param>
		/// <returns>A Validation Result instance</returns>
		public static ValidationResults Validate(ILegacyValidationEntity target)
		{
			// Validation runs on a metadata object mapped from the target. The results are then
			// re-pointed at the original target, so callers see their own object.
			return ChangeValidationTargetTo(ValidateObject(GetValidationMetaDataObjectFor(target)), target);
		}

		private static object GetValidationMetaDataObjectFor(ILegacyValidationEntity target)
		{
			Type metaType = GetMetaDataTypeFor(target.GetType());

			if (metaType == null)
				throw new MissingValidationMetaDataException(target.GetType());

			// Copies the target's values onto a new instance of the metadata type, so the metadata
			// class's validation attributes apply.
			return Tallerel.IoC.Resolve<IMapper>().MapDangerous(target, target.GetType(), metaType);
		}

		private static readonly ConcurrentDictionary<Type, Type> metaDataMap = new ConcurrentDictionary<Type, Type>();

		/// <summary>
		/// Matches a type whose full name is the source full name plus "ValidationMetaData", so it
		/// must share the entity's namespace. Only assemblies whose name starts with "SyreTor" are
		/// scanned. Misses are not cached, so each call for such a type scans again.
		/// </summary>
		private static Type GetMetaDataTypeFor(Type sourceType)
		{
			if (!metaDataMap.ContainsKey(sourceType))
			{
				var metaType = AppDomain
					.CurrentDomain
					.GetAssemblies()
					.Where(assembly => assembly.FullName.StartsWith("SyreTor"))
					.SelectMany(assembly => assembly.GetExportedTypes(), (assembly, type) => new {assembly, type})
					.Where(a => a.type.FullName == sourceType.FullName + "ValidationMetaData")
					.Select(a => a.type)
					.FirstOrDefault();

				if (metaType != null) metaDataMap[sourceType] = metaType;
			}

			if (metaDataMap.ContainsKey(sourceType)) return metaDataMap[sourceType];

			return null;
		}

		/// <summary>
		/// This method is responsible for validating an entity by using the MetaData Validation Class and the ruleset that is passed
		/// </summary>
		/// <param name="target">Object needing to be Validated.</param>
		/// <param name="rulesets">string Array that represents the rule sets to apply.</param>
		/// <returns>A Validation Result instance</returns>
		public static ValidationResults Validate(ILegacyValidationEntity target, params string[] rulesets)
		{
			// A null array is rejected here. An empty array falls through to the default ruleset
			// in ValidateObject.
			if (rulesets == null) throw new ArgumentNullException("rulesets");
			return ChangeValidationTargetTo(ValidateObject(GetValidationMetaDataObjectFor(target), rulesets), target);
		}

		static ValidationResults ChangeValidationTargetTo(ValidationResults original, object target)
		{
			var result = new ValidationResults();
			// Message, key, tag and validator are kept; only the target is replaced.
			original.ForEach(r => result.AddResult(
				                              new ValidationResult(r.Message,
				                                                   target,
				                                                   r.Key,
				                                                   r.Tag,
				                                                   r.Validator))
				);
			return result;
		}

		/// <summary>
		/// Performs validation on the target.
		/// </summary>
		/// <param name="target">An object that will be validated based on any attributes applied to it.</param>
		/// <returns>A <see cref="ValidationResults"/> containing messages on any validation fails.</returns>
		public static ValidationResults ValidateObject(object target)
		{
			return ValidateObject(target, null);
		}

		/// <summary>
		/// Performs validation on the target.
		/// </summary>
		/// <param name="target">An object that will be validated based on any attributes applied to it.</param>
		/// <returns>A <see cref="ValidationResults"/> containing messages on any validation fails.</returns>
		public static ValidationResults ValidateObject(object target, string[] rulesets)
		{
			// Null or empty means the default ruleset, whose name is the empty string.
			if (rulesets == null || rulesets.Length == 0) return ValidateImpl(target, string.Empty);

			var validations = new ValidationResults();
			// Results from each ruleset are appended in order. A rule present in two rulesets can
			// report twice.
			foreach (var ruleset in rulesets)
			{
				foreach (var result in ValidateImpl(target, ruleset))
				{
					validations.AddResult(result);
				}
			}
			return validations;
		}

		private static ValidationResults ValidateImpl(object target, string ruleset)
		{
			Validator validator;

			// When false, each call builds a new configuration source and passes it to the factory
			// instead of using the default overload.
			if (CacheValidators)
				validator =
					ValidationFactory.CreateValidator(target.GetType(),
																ruleset);
			else
				validator =
					ValidationFactory.CreateValidator(target.GetType(),
																ruleset,
																Microsoft.Practices.EnterpriseLibrary.Common.Configuration.
																	ConfigurationSourceFactory.Create());

			return validator.Validate(target);
		}

		/// <summary>
		/// This public static field is shared process-wide, so setting it affects every caller.
		/// </summary>
		public static bool CacheValidators = true;
	}
}
