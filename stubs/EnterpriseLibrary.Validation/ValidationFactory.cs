// Stand-in for Enterprise Library's Validation Application Block (no registry serves it).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// Makes a type's validator from the validator attributes on its public properties.
    /// </summary>
    public static class ValidationFactory
    {
        private static readonly ConcurrentDictionary<Tuple<Type, string>, Validator> Validators =
            new ConcurrentDictionary<Tuple<Type, string>, Validator>();

        /// <summary>
        /// The validator for the type and ruleset, made once and kept.
        /// </summary>
        public static Validator CreateValidator(Type targetType, string ruleset)
        {
            return Validators.GetOrAdd(Tuple.Create(targetType, ruleset), key => new TypeValidator(key.Item1, key.Item2));
        }

        /// <summary>
        /// A new validator for the type and ruleset; the attributes are its only configuration.
        /// </summary>
        public static Validator CreateValidator(Type targetType, string ruleset, IConfigurationSource configurationSource)
        {
            return new TypeValidator(targetType, ruleset);
        }

        /// <summary>
        /// Validates each property's value under the property's name, with the object as target.
        /// </summary>
        private class TypeValidator : Validator
        {
            private readonly List<Tuple<PropertyInfo, Validator>> _propertyValidators;

            public TypeValidator(Type targetType, string ruleset)
                : base(null, null)
            {
                _propertyValidators = targetType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .SelectMany(property => property.GetCustomAttributes<ValidatorAttribute>(true)
                        .Where(attribute => (attribute.Ruleset ?? string.Empty) == (ruleset ?? string.Empty))
                        .Select(attribute => attribute.CreateValidator(property.PropertyType, targetType))
                        .Where(validator => validator != null)
                        .Select(validator => Tuple.Create(property, validator)))
                    .ToList();
            }

            protected override string DefaultMessageTemplate
            {
                get { return string.Empty; }
            }

            protected override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
            {
                foreach (var propertyValidator in _propertyValidators)
                {
                    var value = propertyValidator.Item1.GetValue(objectToValidate, null);
                    propertyValidator.Item2.Validate(value, objectToValidate, propertyValidator.Item1.Name, validationResults);
                }
            }
        }
    }
}
