/*
 * Defines log event types for unhandled errors. They share the prefix UNH and are numbered 1 to 9,
 * one code per named source.
 */
namespace Tallerel
{
    public class UnhandledLogEvents : LogEventType
    {
        public override string Prefix => "UNH";

        /// <summary>
        /// Unlike the booking events' constructor, this one is public, so callers can create an
        /// event with any code, including codes not listed below.
        /// </summary>
        public UnhandledLogEvents(int code) : base(code)
        {
        }

        /// <summary>
        /// Every property builds a new instance on each read, so the numeric code, not object
        /// identity, tells these events apart.
        /// </summary>
        public static UnhandledLogEvents ControllerBaseUnhandledExceptions => new UnhandledLogEvents(1);
        public static UnhandledLogEvents BootstrapperUnhandledExceptions => new UnhandledLogEvents(2);
        public static UnhandledLogEvents BookingAddinUnhandledExceptions => new UnhandledLogEvents(3);
        public static UnhandledLogEvents ProgramMainUnhandledExceptions => new UnhandledLogEvents(4);
        public static UnhandledLogEvents UnhandledSamlException => new UnhandledLogEvents(5);
        public static UnhandledLogEvents UnhandledWebApiException => new UnhandledLogEvents(6);
        public static UnhandledLogEvents UnhandledClientError => new UnhandledLogEvents(7);
        public static UnhandledLogEvents UnhandledEntityValidationError => new UnhandledLogEvents(8);
        public static UnhandledLogEvents VisitorUnhandledExceptions => new UnhandledLogEvents(9);
    }
}
