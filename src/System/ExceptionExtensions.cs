using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;

namespace System
{
    public static class ExceptionExtensions
	{
        private static readonly Dictionary<Type, Func<Exception, string>> EmptyExceptionMessageRenderers = new Dictionary<Type, Func<Exception, string>>();

		/// <summary>
		/// Falls back to each exception's own Message, since the shared renderer map is empty.
		/// </summary>
		public static string ToAggregatedErrorMessage(this Exception ex)
		{
		    return ToAggregatedErrorMessage(ex, EmptyExceptionMessageRenderers);
		}

        /// <summary>
        /// Walks the InnerException chain from outermost to innermost, appending type name, message
        /// and stack trace for each. A null ex yields an empty string.
        /// </summary>
        public static string ToAggregatedErrorMessage(this Exception ex, Dictionary<Type, Func<Exception, string>> exceptionMessageRenderers)
        {
            // A renderer that throws must not hide the original error, so its failure falls back
            // to the plain Message.
            string RenderMessage(Func<Exception, string> renderer, Exception exception)
            {
                try
                {
                    return renderer(exception);
                }
                catch { return exception.Message; }
            }

            if (exceptionMessageRenderers == null) throw new ArgumentNullException(nameof(exceptionMessageRenderers));

            var errorMsg = new StringBuilder();
            var exToProcess = ex;
            while (exToProcess != null)
            {
                // Lookup is by exact runtime type, so a renderer registered for a base type is not
                // used for derived exceptions.
                if (!exceptionMessageRenderers.TryGetValue(exToProcess.GetType(), out var renderer))
                {
                    renderer = exception => exception.Message;
                }

                // The stack trace follows the message with no separator, and it is null for an
                // exception that was never thrown.
                errorMsg.AppendFormat(@"{0}: {1}{2}", exToProcess.GetType().FullName, RenderMessage(renderer, exToProcess), exToProcess.StackTrace);

                if (exToProcess.InnerException != null)
                {
                    errorMsg.Append("\nInnerException: ");
                }

                exToProcess = exToProcess.InnerException;
            }
            return errorMsg.ToString();
        }

        /// <summary>
        /// Runs the exception through serialization fixups so its current stack trace is recorded
        /// and kept when it is rethrown. Any failure is ignored and the exception is left as it
        /// was.
        /// </summary>
        public static void PreserveStackTrace(this Exception e)
        {
            try
            {
                var ctx = new StreamingContext(StreamingContextStates.CrossAppDomain);
                var mgr = new ObjectManager(null, ctx);
                var si = new SerializationInfo(e.GetType(), new FormatterConverter());

                e.GetObjectData(si, ctx);
                mgr.RegisterObject(e, 1, si);
                mgr.DoFixups();
            }
            catch { }
        }

        /// <summary>
        /// Determines whether the exception is fatal or not.
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        /// <remarks>
        /// <para>
        /// None of the handlers do anything if the given exception is 
        /// considered fatal. A fatal exception is the one that wants termination
        /// of the process (e.g. <c>OutOfMemoryException</c> or 
        /// <c>AccessViolationException</c>).
        /// </para>
        /// <para>
        /// Typically, all (unexpected) exceptions from untrusted sources are handled
        /// and the application is allowed to continue. Though it is recommended 
        /// to restrain from catching too general exception types such as
        /// <c>Exception</c> or <c>SystemException</c>, some applications may 
        /// require total serenity. In such cases, the caught exception should 
        /// be checked with <see cref="IsFatal"/> before the decision to swallow it is made.
        /// Not swallowing fatal exceptions is always the right thing to do.
        /// </para>
        /// </remarks>
        public static bool IsFatal(this Exception exception)
        {
            while (exception != null)
            {
                // InsufficientMemoryException derives from OutOfMemoryException but is
                // recoverable, so it is excluded.
                if (exception is OutOfMemoryException && !(exception is InsufficientMemoryException) ||
                    exception is ThreadAbortException ||
                    exception is AccessViolationException ||
                    exception is SEHException ||
                    exception is StackOverflowException)
                    return true;

                // Only wrapper exceptions are unwrapped; any other non-fatal exception ends the
                // search at once.
                if (!(exception is TypeInitializationException) &&
                    !(exception is TargetInvocationException))
                    break;

                exception = exception.InnerException;
            }
            return false;
        }

        /// <summary>
        /// Returns the first exception in the chain, the argument itself included, that is
        /// assignable to TException, or null if none is.
        /// </summary>
        public static TException FindInnerException<TException>(this Exception exception)
            where TException : Exception
        {
            TException result = default(TException);
            while (exception != null && result == null)
            {
                result = exception as TException;

                exception = exception.InnerException;
            }
            return result;
        }
    }
}
