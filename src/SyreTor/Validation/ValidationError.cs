/*
 * Holds one validation failure: the property key, the value as text and the message; it converts
 * implicitly to its message string.
 */
namespace SyreTor.Validation
{
	public class ValidationError
	{
		public static implicit operator string(ValidationError validationError)
		{
			return validationError.ErrorMessage;
		}

		public string Property { get; set; }
		public string Value { get; set; }
		public string ErrorMessage { get; set; }
	}
}
