/*
 * Exception whose message names a type that has no matching metadata validation class.
 */
using System;

namespace SyreTor.Validation
{
	public class MissingValidationMetaDataException : Exception  
	{
		public MissingValidationMetaDataException(Type sourceType) : base(
			string.Format("The source type '{0}' does not have a metadata validation class", sourceType))
		{}
	}
}
