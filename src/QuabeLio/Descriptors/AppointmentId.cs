/*
 * An empty class with no members, data or behaviour.
 */
namespace QuabeLio.Descriptors
{
	public class AppointmentId
	{
	}
}
