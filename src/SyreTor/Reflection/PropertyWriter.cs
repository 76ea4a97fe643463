/*
 * Sets property values through a delegate compiled from the property's setter. Get hands out one
 * cached writer per PropertyInfo, creating it on first request; the constructor rejects null and
 * read-only properties before compiling anything.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;

namespace SyreTor.Reflection
{
    public class PropertyWriter
    {
        private static readonly ConcurrentDictionary<PropertyInfo, PropertyWriter> _cachedWriters =
            new ConcurrentDictionary<PropertyInfo, PropertyWriter>();

        private readonly Action<object, object> _writer;

        public PropertyWriter(PropertyInfo property)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            if (!property.CanWrite)
                throw new ArgumentOutOfRangeException("property", "Property is not writable" + property.Name);

            _writer = BuildSetAccessor(property.SetMethod);
        }

        public void SetValue(object obj, object value)
        {
            _writer(obj, value);
        }

        public static PropertyWriter Get(PropertyInfo property)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            // GetOrAdd stores a single writer per property; if the constructor throws for a
            // read-only property, nothing is cached and each later call throws again.
            return _cachedWriters.GetOrAdd(property, prop => new PropertyWriter(prop));
        }

        private static Action<object, object> BuildSetAccessor(MethodInfo method)
        {
            ParameterExpression obj = Expression.Parameter(typeof (Object), "o");
            ParameterExpression value = Expression.Parameter(typeof (object));

            // Builds (o, v) => ((DeclaringType)o).Setter((ParameterType)v); a null value for a
            // value-type property, or an object of the wrong type, fails only when the delegate is
            // called.
            return Expression.Lambda<Action<object, object>>
                (Expression.Call
                     (Expression.Convert(obj, method.DeclaringType), method,
                      Expression.Convert(value, method.GetParameters()[0].ParameterType)), obj, value).Compile();
        }
    }
}
