/*
 * Copies public property values by reflection into a new object. BoundedContextMapping builds a
 * dictionary from source PropertyInfo to PropertyMapping the first time it is needed, caches it,
 * and lets Exclude remove entries before mapping. Map creates the target with its parameterless
 * constructor and lets each remaining PropertyMapping write into it. A PropertyMapping either
 * copies one same-named property or runs a supplied action. Copy applies the default mapping,
 * which uses the SimpleTypes scope, with a type mapped onto itself.
 */
using System;
using System.Collections.Generic;

namespace SyreTor.Mapping
{
	public class BoundedContextMapper
	{
		/// <summary>
		/// Mappings are applied in dictionary order. Target properties that no mapping writes keep
		/// whatever the TO constructor gave them.
		/// </summary>
		static TO Map<FROM, TO>(BoundedContextMapping<FROM, TO> mapping, FROM source)
			where FROM : class, new()
			where TO : class, new()
		{
			var target = new TO();

			foreach (var propertyMapping in mapping.Mappings)
			{
				propertyMapping.MapProperty(source, target);
			}

			return target;
		}

		private static TO Map<FROM, TO>(FROM source)
			where FROM : class, new()
			where TO : class, new()
		{
			var mapping = new BoundedContextMapping<FROM, TO>();
			return Map(mapping, source);
		}

		/// <summary>
		/// Values are assigned as read, so a reference held by a copied property is shared with the
		/// source rather than cloned. Properties whose type fails IsSimpleType are not copied.
		/// </summary>
		public static T Copy<T>(T source)
			where T : class, new()
		{
			return Map<T, T>(source);
		}
	}

	public class BoundedContextMapping<FROM, TO>
		where FROM : class, new()
		where TO : class, new()
	{
		public Dictionary<System.Reflection.PropertyInfo, PropertyMapping<FROM, TO>> _mappings;

		public IList<PropertyMapping<FROM, TO>> Mappings
		{
			get
			{
				// Each read returns a new list, so changing it leaves the cached map alone; use
				// Exclude to drop a property.
				return new List<PropertyMapping<FROM, TO>>(GetPropertyMap().Values);
			}
		}

		public MappingScope MappingScope { get; private set; }
		public MappingStrategy MappingStrategy { get; private set; }

		public BoundedContextMapping()
			: this(MappingStrategy.MatchNames, MappingScope.SimpleTypes)
		{
		}

		public BoundedContextMapping(MappingStrategy mappingStrategy, MappingScope mappingScope)
		{
			MappingScope = mappingScope;
			MappingStrategy = mappingStrategy;
		}

		public void Exclude(System.Linq.Expressions.Expression<Func<FROM, object>> property)
		{
			var accessor = SyreTor.Reflection.ReflectionHelper.GetAccessor<FROM>(property);

			// Removal happens only when InnerProperty equals a key taken from
			// typeof(FROM).GetProperties(). Otherwise the call does nothing.
			if (GetPropertyMap().ContainsKey(accessor.InnerProperty))
				GetPropertyMap().Remove(accessor.InnerProperty);
		}

		public bool IsIncluded(System.Linq.Expressions.Expression<Func<FROM, object>> property)
		{
			var accessor = SyreTor.Reflection.ReflectionHelper.GetAccessor<FROM>(property);

			return GetPropertyMap().ContainsKey(accessor.InnerProperty);
		}

		private Dictionary<System.Reflection.PropertyInfo, PropertyMapping<FROM, TO>> GetPropertyMap()
		{
			// The map is built once and then mutated in place, so exclusions persist across later
			// reads of Mappings.
			if (_mappings == null)
				_mappings = CreateMappings();

			return _mappings;
		}

		private Dictionary<System.Reflection.PropertyInfo, PropertyMapping<FROM, TO>> CreateMappings()
		{
			var dict = new Dictionary<System.Reflection.PropertyInfo, PropertyMapping<FROM, TO>>();
			var fromProps = typeof(FROM).GetProperties();

			foreach (var prop in fromProps)
			{
				// Only the SimpleTypes scope adds entries. With any other scope the map is empty,
				// and Map returns an untouched new TO.
				if (MappingScope == MappingScope.SimpleTypes)
				{
					if (prop.PropertyType.IsSimpleType())
					{
						if (dict.ContainsKey(prop))
							dict.Remove(prop);

						dict.Add(prop, new PropertyMapping<FROM, TO>(prop));
					}
				}
			}

			return dict;
		}
	}

	public class BoundedContextMapping<T>
		: BoundedContextMapping<T, T>
		where T : class, new()
	{ }

	public class PropertyMapping<FROM, TO>
		where FROM : class, new()
		where TO : class, new()
	{
		private readonly System.Action<FROM, TO> _mappingFunction;
		private readonly System.Reflection.PropertyInfo _sourcePropertyInfo;

		public PropertyMapping(System.Reflection.PropertyInfo sourcePropertyInfo)
		{
			_sourcePropertyInfo = sourcePropertyInfo;

			// GetProperties also returns inherited public properties, whose DeclaringType is a base
			// class of FROM; those are accepted.
			if (!_sourcePropertyInfo.DeclaringType.IsAssignableFrom(typeof(FROM)))
				throw new ArgumentException("The property must be declared in the source type.");

		}

		public PropertyMapping(Action<FROM, TO> mappingFunction)
		{
			// This constructor leaves _sourcePropertyInfo null, which makes MapProperty run the
			// action instead.
			_mappingFunction = mappingFunction;
		}

		public void MapProperty(FROM from, TO to)
		{
			if (_sourcePropertyInfo != null)
			{
				// The target is matched by name alone. It is skipped if missing, read-only, or of
				// a different exact type (for example int versus int?).
				var targetPropertyInfo = typeof(TO).GetProperty(_sourcePropertyInfo.Name);

				if ((targetPropertyInfo != null) &&
					(targetPropertyInfo.CanWrite) &&
					(_sourcePropertyInfo.PropertyType == targetPropertyInfo.PropertyType))
				{
					targetPropertyInfo.SetValue(to, _sourcePropertyInfo.GetValue(from, null), null);
				}
			}
			else
				_mappingFunction(from, to);
		}
	}
}
