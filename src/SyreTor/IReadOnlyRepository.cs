/*
 * Read-only repository contract over an IDataContext, covering counts, single lookups, list
 * queries and IQueryable queries; every generic member is restricted to reference types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SyreTor.Commons;

namespace SyreTor
{
    public interface IReadOnlyRepository : IDisposable
    {
        IDataContext DataContext { get; }
        int Count<T>(Expression<Func<T, bool>> expression) where T : class;
        T FindOne<T>(int id) where T : class;
        T FindOne<T>(Expression<Func<T, bool>> expression) where T : class;
        IList<T> FindBySpecification<T>(ISpecification<T> specification) where T : class;
        /// <summary>
        /// The TryFindOne overloads report a miss through their bool result and pass the entity
        /// back through the out parameter.
        /// </summary>
        bool TryFindOne<T>(int id, out T entity) where T : class;
        /// <summary>
        /// Adds a key type K for ids that are not int.
        /// </summary>
        bool TryFindOne<T, K>(K id, out T entity) where T : class;
        bool TryFindOne<T>(Expression<Func<T, bool>> expression, out T entity) where T : class;
        IList<T> FindAll<T>() where T : class;
        IList<T> FindAll<T>(Expression<Func<T, bool>> expression) where T : class;
        /// <summary>
        /// Fetches the entities whose id appears in the given set.
        /// </summary>
        IList<T> FindAllWithIdIn<T>(IEnumerable<int> ids) where T : class;
        /// <summary>
        /// Find returns an IQueryable, whereas FindAll returns an IList.
        /// </summary>
        IQueryable<T> Find<T>() where T : class;
        IQueryable<T> Find<T>(Expression<Func<T, bool>> expression) where T : class;
    }
}
