/*
 * Checks that log event constants print as their prefix and code. It also checks that Log writes
 * the event code, message, data object and exception text to the trace listeners.
 */
using System;
using System.Diagnostics;
using System.IO;
using Tallerel.Logging.LogEvents;
using Xunit;

namespace Tallerel.Tests
{
    public class LogTests
    {
        [Fact]
        public void EventsCarryPrefixAndCode()
        {
            // Each event prints as its group's prefix followed by its code.
            Assert.Equal("UNH5", UnhandledLogEvents.UnhandledSamlException.ToString());
            Assert.Equal("BOOK6", BookingWorkflowLogEvents.LoadingFreeBusyWhenCreatingWorkflow.ToString());
            Assert.Equal("APP7", ApplicationLogEvents.InvalidStartOfDay.ToString());
            Assert.Equal("CACHE1", CacheLogEvents.CacheItemRemoved.ToString());
        }

        [Fact]
        public void LogWritesEventMessageDataAndException()
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            // A listener writing to a string captures the output, and Flush pushes any buffered
            // text into the writer. The listener is removed in finally so it does not keep
            // collecting output from other tests.
            Trace.Listeners.Add(listener);
            try
            {
                Log.Error(ApplicationLogEvents.QueueTimeout, "queue stuck", new { Waited = 42 }, new InvalidOperationException("boom"));
                Log.Info(UnhandledLogEvents.UnhandledClientError, "client", new { Id = 7 });
                Trace.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            var text = writer.ToString();
            // The expected line form is the code, a colon, the message, then the anonymous data
            // object's ToString.
            Assert.Contains("APP1: queue stuck { Waited = 42 }", text);
            Assert.Contains("System.InvalidOperationException: boom", text);
            Assert.Contains("UNH7: client { Id = 7 }", text);
        }
    }
}
