using System;
using System.Reflection;
using System.Linq.Expressions;

namespace SyreTor.Reflection
{
    /// <summary>
    /// Represents a field of (member of) a class that is high-speed
    /// accessable.
    /// </summary>
    public interface Accessor
    {
        /// <summary>
        /// FieldName and Name are separate members, so they need not hold the same text.
        /// </summary>
        string FieldName { get; }
        Type PropertyType { get; }
        PropertyInfo InnerProperty { get; }
        Type DeclaringType { get; }
        string Name { get; }
        void SetValue(object target, object propertyValue);
        object GetValue(object target);
        Type OwnerType { get; }
        /// <summary>
        /// Gets an accessor for a member reached from this one through the expression on T.
        /// </summary>
        Accessor GetChildAccessor<T>(Expression<Func<T, object>> expression);
    }
}
