/*
 * Turns a lambda that reads a property into a PropertyAccessor, which keeps the PropertyInfo and
 * the lambda's parameter type. Through it, a caller can read and write that property on any target
 * by reflection.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace SyreTor.Reflection
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// Gets the accessor of the property that the expression reads, such as x => x.Name.
        /// </summary>
        public static Accessor GetAccessor<T>(Expression<Func<T, object>> expression)
        {
            // A value-type property read through Func<T, object>, such as x => x.Count for an int,
            // is wrapped in a Convert node. This line unwraps that node to reach the member
            // access.
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            // Fields, method calls and constants give null here and are rejected.
            var property = (body as MemberExpression)?.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException("The expression must read a property: " + expression, nameof(expression));
            }
            return new PropertyAccessor(property, typeof(T));
        }
    }

    /// <summary>
    /// An accessor over a property.
    /// </summary>
    public class PropertyAccessor : Accessor
    {
        public PropertyAccessor(PropertyInfo property, Type ownerType)
        {
            InnerProperty = property;
            OwnerType = ownerType;
        }

        public string FieldName => InnerProperty.Name;
        public Type PropertyType => InnerProperty.PropertyType;
        public PropertyInfo InnerProperty { get; }
        public Type DeclaringType => InnerProperty.DeclaringType;
        public string Name => InnerProperty.Name;
        /// <summary>
        /// This is the lambda's T, which differs from DeclaringType when the property is inherited
        /// from a base class.
        /// </summary>
        public Type OwnerType { get; }

        public void SetValue(object target, object propertyValue)
        {
            InnerProperty.SetValue(target, propertyValue, null);
        }

        public object GetValue(object target)
        {
            return InnerProperty.GetValue(target, null);
        }

        public Accessor GetChildAccessor<T>(Expression<Func<T, object>> expression)
        {
            // Builds an accessor from the child expression alone, not joined to this property.
            return ReflectionHelper.GetAccessor(expression);
        }
    }
}
