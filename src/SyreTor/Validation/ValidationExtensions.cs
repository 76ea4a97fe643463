/*
 * Converts Enterprise Library ValidationResults into a ValidationErrorCollection of T. Each error
 * is keyed by T's name plus the result key and records the property's current value as text.
 */
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace SyreTor.Validation
{
	public static class ValidationExtensions
	{
		public static ValidationErrorCollection<T> ToErrorCollection<T>(this ValidationResults validation)
		{
			var errors = new ValidationErrorCollection<T>();

			foreach (var result in validation)
			{
				// An empty result key gives "Customer." for T Customer, which GetKeyFor accepts
				// because the text before the dot matches.
				var key = typeof(T).Name + "." + result.Key;

                    // A key that names no property, such as a result for the whole object, has no value.
                    PropertyInfo property = string.IsNullOrEmpty(result.Key) ? null : result.Target.GetType().GetProperty(result.Key);
                    var value = property != null ? property.GetValue(result.Target, null) : null;
                    var error = new ValidationError
				{
					Property = key,
					ErrorMessage = result.Message,
                        Value = value != null ? value.ToString() : null
				};

				// Keeps the first result for each key; later results for the same property are
				// dropped rather than overwriting it.
				if(!errors.ContainsValidationError(key))
					errors.Add(key, error);
			}
			return errors;
		}
	}
}
