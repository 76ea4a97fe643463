// Stand-in for Enterprise Library's Validation Application Block (no registry serves it).
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    /// <summary>
    /// Puts a validator on a property, for the ruleset named by Ruleset (the default ruleset is
    /// the empty name).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public abstract class ValidatorAttribute : Attribute
    {
        public string Ruleset { get; set; }

        protected abstract Validator DoCreateValidator(Type targetType);

        protected virtual Validator DoCreateValidator(Type targetType, Type ownerType, MemberValueAccessBuilder memberValueAccessBuilder)
        {
            return DoCreateValidator(targetType);
        }

        internal Validator CreateValidator(Type targetType, Type ownerType)
        {
            return DoCreateValidator(targetType, ownerType, new MemberValueAccessBuilder());
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// Builds the access to a member's value; the properties' own getters serve here.
    /// </summary>
    public class MemberValueAccessBuilder
    {
    }
}
