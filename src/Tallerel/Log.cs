/*
 * Builds one line from the event type, message, optional data and optional exception, and hands it
 * to Trace as information or error; the configured trace listeners decide where it goes.
 */
using System;
using System.Diagnostics;

namespace Tallerel
{
    /// <summary>
    /// Writes coded log entries through System.Diagnostics.Trace.
    /// </summary>
    public static class Log
    {
        public static void Info(LogEventType eventType, string message, object data)
        {
            Trace.TraceInformation(Format(eventType, message, data, null));
        }

        public static void Error(LogEventType eventType, string message, object data)
        {
            Trace.TraceError(Format(eventType, message, data, null));
        }

        public static void Error(LogEventType eventType, string message, Exception exception)
        {
            Trace.TraceError(Format(eventType, message, null, exception));
        }

        public static void Error(LogEventType eventType, string message, object data, Exception exception)
        {
            Trace.TraceError(Format(eventType, message, data, exception));
        }

        private static string Format(LogEventType eventType, string message, object data, Exception exception)
        {
            // The event type prints through LogEventType.ToString as prefix then code, so a prefix
            // "IO" with code 12 gives "IO12: message".
            var text = eventType + ": " + message;
            if (data != null)
            {
                // Data is appended through its ToString after a space; null data adds nothing.
                text += " " + data;
            }
            if (exception != null)
            {
                // The exception goes on its own line, in its full ToString form.
                text += Environment.NewLine + exception;
            }
            return text;
        }
    }
}
