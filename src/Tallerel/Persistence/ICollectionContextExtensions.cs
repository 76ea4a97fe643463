/*
 * Typed access to a context collection; the cast throws if the object returned for typeof(T) is
 * not an IList<T>.
 */
using System.Collections.Generic;


namespace Tallerel.Persistence
{
    public static class ICollectionContextExtensions
    {
        public static IList<T> GetCollection<T>(this ICollectionContext collectionContext)
        {
            return (IList<T>)collectionContext.GetCollection(typeof(T));
        }
    }
}
