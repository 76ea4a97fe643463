/*
 * Describes a resource with location, category, capacity and optional Exchange identity, and
 * answers whether a given address belongs to it. Matching checks the distinguished name first,
 * then the alias list, both with ordinal case-insensitive comparison.
 */
using System;
using System.Linq;

namespace Tallerel.Interchange
{
	[Serializable]
	public class ResourceDescription
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public bool Available { get; set; }
		public string Location { get; set; }
		public int LocationId { get; set; }
		public string LocationGroup { get; set; }
		public string Category { get; set; }
		public int Capacity { get; set; }
		public string ResourceType { get; set; }
		public string ExchangeEmailAddress { get; set; }
		public string ExchangeDistinguishedName { get; set; }
		public string[] ExchangeEmailAliases { get; set; }

		/// <summary>
		/// True only when both the email address and the distinguished name are non-empty; either
		/// one alone is not enough.
		/// </summary>
		public bool IsExchangeResource
		{
			get
			{
				return !string.IsNullOrEmpty(ExchangeEmailAddress)
					   && !string.IsNullOrEmpty(ExchangeDistinguishedName);
			}
		}

		public bool IsExchangeAlias(string smtpAddress)
		{
			if (smtpAddress == null)
			{
				throw new ArgumentNullException(nameof(smtpAddress));
			}
			// A null alias array is treated as empty, so the result is false instead of an
			// exception.
			return (ExchangeEmailAliases ?? new string[0]).Contains(smtpAddress, StringComparer.OrdinalIgnoreCase);
		}

		public bool HasExchangeAddress(string address)
		{
			if (address == null)
			{
				throw new ArgumentNullException(nameof(address));
			}

			// After the null check this only catches the empty string, which returns false without
			// consulting the name or the aliases.
			if (string.IsNullOrEmpty(address))
			{
				return false;
			}

			// ExchangeEmailAddress itself is not compared; only the distinguished name and the
			// aliases count as matches.
			return address.Equals(ExchangeDistinguishedName, StringComparison.OrdinalIgnoreCase)
				   || IsExchangeAlias(address);
		}
	}
}
