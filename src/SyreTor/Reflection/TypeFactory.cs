/*
 * Creates instances of a stored type through Activator, using the stored constructor arguments and
 * considering both public and non-public instance constructors. CreateFromPrototype first creates
 * such an instance, then copies each public property of a prototype onto it by name. Before each
 * set it checks that the target property exists, is writable and accepts the source type, and
 * throws InvalidOperationException on the first mismatch.
 */
using System;
using System.Reflection;

namespace SyreTor.Reflection
{
	public class TypeFactory
	{
		private readonly Type _type;
		private readonly object[] _ctorArgs;
		/// <summary>
		/// NonPublic lets CreateInstance reach private constructors and lets prototype copying find
		/// non-public target properties.
		/// </summary>
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public TypeFactory(Type type, params object[] ctorArgs)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			_type = type;
			_ctorArgs = ctorArgs;
		}

		public object CreateInstance()
		{
			// Activator chooses the constructor that matches _ctorArgs; a null array selects the
			// parameterless constructor.
			return Activator.CreateInstance(_type, Flags, null, _ctorArgs, null);
		}

		public object CreateFromPrototype<TPrototype>(TPrototype prototype) where TPrototype : class
		{
			if (prototype == null)
				throw new ArgumentNullException("prototype");

			object instance = CreateInstance();
			// Properties come from the static type TPrototype, not the prototype's runtime type,
			// so members that only a derived prototype has are not copied.
			PropertyInfo[] sourceProperties = typeof (TPrototype).GetProperties();

			foreach (PropertyInfo sourceProperty in sourceProperties)
			{
				object sourcePropertyValue = sourceProperty.GetValue(prototype, null);

				PropertyInfo targetProperty = instance.GetType().GetProperty(sourceProperty.Name, Flags);
				if (targetProperty == null)
					throw new InvalidOperationException(
						string.Format("Target instance does not contain a property named '{0}'.", sourceProperty.Name));

				if (!targetProperty.CanWrite)
					throw new InvalidOperationException(string.Format("The property '{0}' is read-only.", targetProperty.Name));

				// Compares declared types, not the runtime value: a string source onto an object
				// target passes, while an int source onto a long target throws.
				if (!targetProperty.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
					throw new InvalidOperationException(
						string.Format("Target property '{0}' is of type '{1}', but type '{2}' was supplied in the prototype.",
						              targetProperty.Name, targetProperty.PropertyType, sourceProperty.PropertyType));

				// When a later property fails, the exception discards the instance along with the
				// values already set on it.
				targetProperty.SetValue(instance, sourcePropertyValue, null);
			}

			return instance;
		}

		public static object CreateInstance(Type type, params object[] args)
		{
			var factory = new TypeFactory(type, args);
			return factory.CreateInstance();
		}

		public static T CreateInstance<T>(params object[] args)
		{
			var factory = new TypeFactory(typeof (T), args);
			return (T) factory.CreateInstance();
		}
	}
}
