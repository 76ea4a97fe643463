namespace QuabeLio.Descriptors
{
	public class AppointmentDescriptor
	{
	}
}
