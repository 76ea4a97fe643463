/*
 * Wraps a PropertyInfo and reads values through a getter delegate from DelegateFactory, held in a
 * static map shared by every Property instance for the same PropertyInfo.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace SyreTor.Reflection
{
	public class Property
	{
		static readonly ConcurrentDictionary<PropertyInfo, LateBoundPropertyAccess> MethodMap = new ConcurrentDictionary<PropertyInfo, LateBoundPropertyAccess>();

		readonly PropertyInfo propertyInfo;

		public PropertyInfo PropertyInfo
		{
			get { return propertyInfo; }
		}

		public string Name
		{
			get { return propertyInfo.Name; }
		}

		public Property(PropertyInfo propertyInfo)
		{
			if (propertyInfo == null)
				throw new ArgumentNullException("propertyInfo");

			this.propertyInfo = propertyInfo;

			// The first instance for a property compiles the getter; later instances reuse the
			// cached delegate.
			if (!MethodMap.ContainsKey(propertyInfo))
				MethodMap[propertyInfo] = DelegateFactory.Create(propertyInfo);
		}

		public object GetValue(object target)
		{
			// A target that is not of the declaring type fails on the cast inside the compiled
			// getter.
			return MethodMap[propertyInfo](target);
		}
	}
}
