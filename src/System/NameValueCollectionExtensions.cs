/*
 * Returns the default only when the name is absent. Text that is present goes through the type's
 * converter in invariant culture, and text the converter can't parse throws.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace System
{
    public static class NameValueCollectionExtensions
    {
        public static T GetValue<T>(this NameValueCollection collection, string name, T defaultValue)
        {
            var value = collection[name];
            return value == null ? defaultValue : (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
        }
    }
}
