/*
 * Validator that checks a property's value is unique among stored entities of type T. The
 * constructor finds T's primary-key property through Column attributes marked IsPrimaryKey.
 * DoValidate builds an equality predicate for the validated property, gets matches from the
 * repository resolved through the IoC container, and logs a failure unless the only match is the
 * entity being validated, compared by primary key.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace SyreTor.Validation
{
	internal class UniqueValidator<T> : Validator where T : class
	{
		private readonly PropertyInfo primaryKeyProperty;

		public UniqueValidator()
			: base("The property {0} must be unique", null)
		{
			PropertyInfo[] properties = typeof (T).GetProperties();
			var primaryKeyColumns = new List<PropertyInfo>();

			foreach (PropertyInfo propInfo in properties)
			{
				object[] columnAttributes = propInfo.GetCustomAttributes(typeof (ColumnAttribute), true);
				// Only the first Column attribute on each property is inspected.
				if (columnAttributes.Length > 0 && ((ColumnAttribute) columnAttributes[0]).IsPrimaryKey)
				{
					primaryKeyColumns.Add(propInfo);
				}
			}

			// Takes the first primary-key property found; a T with none throws
			// ArgumentOutOfRangeException here.
			primaryKeyProperty = primaryKeyColumns[0]; //Current Entities don't have composite PK's...
		}

		protected override string DefaultMessageTemplate
		{
			get { return "The property {0} must be unique"; }
		}

		protected override void DoValidate(object objectToValidate, object currentTarget, string key,
		                                   ValidationResults validationResults)
		{
			IRepository repo = Tallerel.IoC.Resolve<IRepository>();
			// key names the validated property on T and objectToValidate is its value, so the
			// query finds every entity holding the same value.
			IList<T> matchingEntities = repo.FindAll(CreatePredicateExpression(key, objectToValidate));

			// Two or more matches always fail; a single match fails only when its key differs from
			// currentTarget's. With one match whose key is 7, a target with key 7 passes and a
			// target with key 8 fails.
			if (matchingEntities.Count > 1 || (matchingEntities.Count == 1 && !Contains(matchingEntities, currentTarget)))
			{
				LogValidationResult(validationResults, GetMessage(key), currentTarget, key);
			}
		}

		private bool Contains(IList<T> matchingEntities, object entityToValidate)
		{
			// The key property is looked up by name on the target's runtime type, which need not
			// be T itself.
			PropertyInfo validatedPropInfo = entityToValidate.GetType().GetProperty(primaryKeyProperty.Name);
			foreach (T entity in matchingEntities)
			{
				if (primaryKeyProperty.GetValue(entity, null).Equals(validatedPropInfo.GetValue(entityToValidate, null)))
				{
					return true;
				}
			}

			return false;
		}

		private string GetMessage(string key)
		{
			return string.Format(MessageTemplate, key);
		}

		private Expression<Func<T, bool>> CreatePredicateExpression(string propertyName, object propertyValue)
		{
			//build the expression entity => (entity.PropertyName == propertyValue)
			ParameterExpression param = Expression.Parameter(typeof (T), "entity");

			// Expression.Constant takes propertyValue's runtime type, so Expression.Equal needs
			// that type to be comparable with the property's type or it throws while the predicate
			// is built.
			Expression expr = Expression.Lambda(
				Expression.Equal(Expression.Property(param, propertyName),
				                 Expression.Constant(propertyValue)),
				param);

			return (Expression<Func<T, bool>>) expr;
		}
	}
}
