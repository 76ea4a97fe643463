/*
 * Thrown while the breaker is open, carrying the exception that last tripped it.
 */
using System;

namespace Tallerel.Utils
{
    public class CircuitBreakerOpenException : Exception
    {
        public CircuitBreakerOpenException(Exception innerException)
            : base("Circuit breaker is in open state", innerException)
        {
        }
    }
}
