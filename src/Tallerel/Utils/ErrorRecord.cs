/*
 * Pairs an exception with the UTC time, taken from SystemTime.UtcNow, at which the record was
 * created.
 */
using System;

namespace Tallerel.Utils
{
    public class ErrorRecord
    {
        public Exception Exception { get; private set; }
        public DateTime RecordedAt { get; private set; }

        public ErrorRecord(Exception exception)
        {
            Exception = exception;
            RecordedAt = SystemTime.UtcNow();
        }
    }
}
