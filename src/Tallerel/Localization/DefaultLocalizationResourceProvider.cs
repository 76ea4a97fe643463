/*
 * Resolves strings from compiled resource classes. The class key is a type name whose static
 * ResourceManager property is read once by reflection and then cached per key for later lookups.
 * Any failure to load the type or to find a usable manager is rethrown as NotSupportedException
 * naming the key.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Resources;
using System.Globalization;
using Tallerel;

namespace Tallerel.Localization
{
	public class DefaultLocalizationResourceProvider : ILocalizationResourceProvider
	{
		private static readonly object Lock = new object();
		/// <summary>
		/// Per-instance cache keyed by class key, while the lock that guards inserts is static and
		/// so is shared by all provider instances.
		/// </summary>
		private readonly ConcurrentDictionary<string, ResourceManager> ResourceManagers = new ConcurrentDictionary<string, ResourceManager>();

		public string GetLocalizationResource(string classKey, string resourceKey, CultureInfo culture)
		{
			var resourceManager = GetResourceManagerFor(classKey);
			return resourceManager.GetString(resourceKey, culture);
		}

		private ResourceManager GetResourceManagerFor(string classKey)
		{
			if (!ResourceManagers.ContainsKey(classKey))
			{
				lock (Lock)
				{
					// Checked again inside the lock, so two threads that miss the cache at once
					// load the type only once.
					if (!ResourceManagers.ContainsKey(classKey))
					{
						try
						{
							// Passing true makes an unknown type name throw instead of returning
							// null, so the catch below reports it.
							var type = Type.GetType(classKey, true);
							var property = type.GetProperty("ResourceManager", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
							if (property == null)
							{
								throw new InvalidOperationException("The specified class is not a Resource class, as it doesn't have a ResourceManager property.");
							}
							// The property is static, so the target argument plays no part in
							// reading it.
							var instance = property.GetValue(type, null);
							if (instance == null)
							{
								throw new InvalidOperationException("ResourceManager property returned null");
							}
							var manager = instance as ResourceManager;
							if (manager == null)
							{
								throw new InvalidOperationException("Expected ResourceManager property to be of type System.Resources.ResourceManager, but was " + instance.GetType().FullName);
							}
							ResourceManagers[classKey] = manager;
						}
						catch (Exception exception)
						{
							throw new NotSupportedException(string.Format("No resources were found for the specified classKey: {0}", classKey), exception);
						}
					}
				}
			}
			// Reached after a successful insert or when the key was already cached; failures never
			// get here because the catch rethrows.
			return ResourceManagers[classKey];
		}
	}
}
