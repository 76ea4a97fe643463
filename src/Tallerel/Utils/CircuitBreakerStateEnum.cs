/*
 * States a circuit breaker state store can report; Closed is the default value.
 */
namespace Tallerel.Utils
{
    public enum CircuitBreakerStateEnum
    {
        Closed,
        Open,
        HalfOpen
    }
}
