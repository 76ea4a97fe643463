/*
 * Lets an object write itself to, and read itself from, a single CSV string value.
 */
namespace Tallerel.Format
{
	public interface ICommaSeparatedValuesSerializable
	{
		string SerializeValue();
		void DeserializeValue(string value);
	}
}
