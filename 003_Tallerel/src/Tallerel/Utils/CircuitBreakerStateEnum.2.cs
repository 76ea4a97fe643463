namespace Tallerel.Utils
{
	/// <summary>
	/// Closed lets calls through, Open blocks them, and HalfOpen allows a trial call.
	/// </summary>
	public enum CircuitBreakerStateEnum
	{
		Closed,
		HalfOpen,
		Open
	}
}
