/*
 * Abstracts a LINQ to SQL style data context: queries by entity type, inserts and deletes queued
 * for SubmitChanges, stored procedure calls, and IQuery objects run against the context.
 */
using System;
using System.Data.Linq;
using System.Linq;

namespace SyreTor.Commons
{
    public interface IDataContext : IDisposable
    {
        ChangeSet GetChangeSet();
        IQueryable<T> GetCollection<T>() where T : class;
        void DeleteOnSubmit<T>(T entity) where T : class;
        void InsertOnSubmit<T>(T entity) where T : class;
        void SubmitChanges();
        T InvokeProcedure<T>(string procedureName, object[] parameters);
        TemporaryDataLoadOptions TemporaryDataLoadOptions();
        void Reset();
        IDisposable TemporaryUnitOfWork();
        TResult ExecuteQuery<TResult>(IQuery<TResult> query);
    }
}
