/*
 * Defines the log event types for the booking workflow: each one carries the prefix BOOK and a
 * fixed numeric code.
 */
namespace Tallerel.Logging.LogEvents
{
    public class BookingWorkflowLogEvents : LogEventType
    {
        /// <summary>
        /// The constructor is protected, so outside code cannot create new booking codes; instances
        /// come only from the properties below or from subclasses.
        /// </summary>
        protected BookingWorkflowLogEvents(int code) : base(code)
        {
        }

        public override string Prefix => "BOOK";

        /// <summary>
        /// Each property is expression-bodied, so every read returns a new object rather than a
        /// shared one.
        /// </summary>
        public static BookingWorkflowLogEvents LoadingFreeBusyClientModeExchange => new BookingWorkflowLogEvents(1);
        public static BookingWorkflowLogEvents LoadingFreeBusyNotClientModeExchange => new BookingWorkflowLogEvents(2);
        public static BookingWorkflowLogEvents CreatingWorkflow => new BookingWorkflowLogEvents(3);
        public static BookingWorkflowLogEvents LoadingWorkflow => new BookingWorkflowLogEvents(4);
        public static BookingWorkflowLogEvents LoadingFreeBusyWhenCreatingWorkflow => new BookingWorkflowLogEvents(6);
        public static BookingWorkflowLogEvents LoadingFreeBusyReceivedFromOutlookFreeBusyDataFound => new BookingWorkflowLogEvents(7);
        public static BookingWorkflowLogEvents LoadingFreeBusyReceivedFromOutlookFreeBusySummaryCreated => new BookingWorkflowLogEvents(8);
    }
}
