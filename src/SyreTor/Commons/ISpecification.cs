/*
 * Describes a filter as an expression tree that can be combined with And, Or and Not, or tested
 * against one entity.
 */
using System;
using System.Linq.Expressions;

namespace SyreTor.Commons
{
    public interface ISpecification<T>
    {
        Expression<Func<T, bool>> Predicate { get; }

        ISpecification<T> And(ISpecification<T> other);
        ISpecification<T> Or(ISpecification<T> other);
        ISpecification<T> Not();

        bool IsSatisfiedBy(T entity);
    }
}
