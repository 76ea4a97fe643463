/*
 * Dependency container lookup: resolves one service by type, or by type and name, or all services
 * of a type. The generic overloads require reference types.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tallerel.InversionOfControl
{
    public interface IDependencyResolver
    {
        T Resolve<T>(string name)
            where T : class;

        T Resolve<T>()
            where T : class;

        object Resolve(Type targetType);

        IEnumerable<T> ResolveAll<T>()
            where T : class;
        IEnumerable ResolveAll(Type targetType);
    }
}
