/*
 * Min and Max for queries that give back a fallback value instead of throwing. The catch covers
 * any InvalidOperationException raised while the query runs, not only the one LINQ raises when an
 * empty sequence of non-nullable values has no minimum or maximum.
 */
using System.Linq;

namespace Tallerel.Commons
{
    public static class IQueryableExtensions
    {
        public static T MinOrDefault<T>(this IQueryable<T> queryable)
        {
            // The fallback is default(T), for example 0 for int or null for a reference type.
            return queryable.MinOrDefault(default(T));
        }

        public static T MinOrDefault<T>(this IQueryable<T> queryable, T defaultValue)
        {
            try
            {
                // With LINQ to Objects, an empty sequence of a nullable or reference type gives
                // null here without throwing, so defaultValue is not used.
                return queryable.Min();
            }
            catch (System.InvalidOperationException)
            {
                // for . ex. empty collection
                return defaultValue;
            }
        }

        public static T MaxOrDefault<T>(this IQueryable<T> queryable)
        {
            return queryable.MaxOrDefault(default(T));
        }

        public static T MaxOrDefault<T>(this IQueryable<T> queryable, T defaultValue)
        {
            try
            {
                return queryable.Max();
            }
            catch (System.InvalidOperationException)
            {
                // for . ex. empty collection
                return defaultValue;
            }
        }

    }
}
