/*
 * A list-backed resolver for tests. The constructor installs it as the process-wide IoC resolver
 * and Dispose clears it again, so each use belongs in a using block. ResolveAll returns every
 * registered instance that fits the requested type. Single resolution takes the first of these in
 * registration order, and First throws InvalidOperationException when none fits; names are
 * ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tallerel.InversionOfControl;

namespace Tallerel.Tests
{
    /// <summary>
    /// The application's container, as a test hands it to IoC.Initialize: registered instances by type.
    /// </summary>
    public class TestResolver : IDependencyResolver, IDisposable
    {
        private readonly List<object> _instances = new List<object>();

        public TestResolver(params object[] instances)
        {
            _instances.AddRange(instances);
            IoC.Initialize(this);
        }

        public void Dispose()
        {
            // Resets IoC to no resolver at all rather than to the one installed before.
            IoC.Initialize(null);
        }

        public T Resolve<T>(string name) where T : class
        {
            return Resolve<T>();
        }

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type targetType)
        {
            return ResolveAll(targetType).Cast<object>().First();
        }

        public IEnumerable<T> ResolveAll<T>() where T : class
        {
            return ResolveAll(typeof(T)).Cast<T>();
        }

        public IEnumerable ResolveAll(Type targetType)
        {
            // ToList returns a snapshot instead of a lazy query over the list.
            return _instances.Where(targetType.IsInstanceOfType).ToList();
        }
    }
}
