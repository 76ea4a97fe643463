/*
 * Immutable reference to a resource entry, made of a class key, a resource key and a casing mode,
 * which a localizer resolves later. The casing variants return new instances and leave this one
 * unchanged.
 */
using System;

namespace Tallerel.Localization
{
	public class Localizable
	{
		internal string ClassKey { get; private set; }
		internal string ResourceKey { get; private set; }
		internal ResourceFormat Format { get; private set; }

		private Localizable(string classKey, string resourceKey, ResourceFormat resourceFormat)
		{
			if (classKey == null) throw new ArgumentNullException("classKey");
			if (resourceKey == null) throw new ArgumentNullException("resourceKey");

			ClassKey = classKey;
			ResourceKey = resourceKey;
		    Format = resourceFormat;
		}

		private Localizable(string classKey, string resourceKey) : this(classKey, resourceKey, ResourceFormat.AsDefined)
		{
		}

		public static Localizable Create<TResourceClass>(string resourceKey)
		{
			// The assembly-qualified name lets a provider that resolves types by name load the
			// resource class from whatever assembly defines it.
			return Create(typeof(TResourceClass).AssemblyQualifiedName, resourceKey);
		}

		public static Localizable Create(string classKey, string resourceKey)
		{
			return new Localizable(classKey, resourceKey);
		}

	    public Localizable Capitalized()
	    {
            // Upper makes the whole string upper case, not just its first letter.
            return new Localizable(ClassKey, ResourceKey, ResourceFormat.Upper);
	    }

        public Localizable Uncapitalized()
        {
            return new Localizable(ClassKey, ResourceKey, ResourceFormat.Lower);
        }

	    public Localizable AsDefined()
	    {
            return new Localizable(ClassKey, ResourceKey, ResourceFormat.AsDefined);
	    }
	}
}
