/*
 * Full repository contract: it has the same query members as IReadOnlyRepository, declared again
 * here rather than inherited, plus saving, removing, removal by predicate and batch updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SyreTor.Commons;

namespace SyreTor
{
    public interface IRepository : IDisposable
    {
        IDataContext DataContext { get; }
        int Count<T>(Expression<Func<T, bool>> expression) where T : class;
        T FindOne<T>(int id) where T : class;
        T FindOne<T>(Expression<Func<T, bool>> expression) where T : class;
        IList<T> FindBySpecification<T>(ISpecification<T> specification) where T : class;
        bool TryFindOne<T>(int id, out T entity) where T : class;
        bool TryFindOne<T, K>(K id, out T entity) where T : class;
        bool TryFindOne<T>(Expression<Func<T, bool>> expression, out T entity) where T : class;
        IList<T> FindAll<T>() where T : class;
        IList<T> FindAll<T>(Expression<Func<T, bool>> expression) where T : class;
        IList<T> FindAllWithIdIn<T>(IEnumerable<int> ids) where T : class;
        IQueryable<T> Find<T>() where T : class;
        IQueryable<T> Find<T>(Expression<Func<T, bool>> expression) where T : class;
        void Save<T>(T entity) where T : class;
        void Remove<T>(T entity) where T : class;
        /// <summary>
        /// Removes every entity that matches the expression.
        /// </summary>
        void RemoveAll<T>(Expression<Func<T, bool>> expression) where T : class;
        /// <summary>
        /// Batch updates are available either untyped or scoped to entity type T.
        /// </summary>
        BatchUpdate BeginBatchUpdate();
        BatchUpdate BeginBatchUpdate<T>() where T : class;
        /// <summary>
        /// Returns an IReadOnlyRepository for read-only access.
        /// </summary>
        IReadOnlyRepository AsReadOnly();
    }
}
