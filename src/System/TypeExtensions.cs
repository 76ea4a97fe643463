namespace System
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Primitives, enums, strings, decimals, dates, time spans and GUIDs, or a nullable of one.
        /// </summary>
        public static bool IsSimpleType(this Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                   || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan)
                   || type == typeof(Guid);
        }
    }
}
