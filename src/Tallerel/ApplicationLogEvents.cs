/*
 * Log event codes under the prefix APP, numbered 1 to 8.
 */
namespace Tallerel
{
    public class ApplicationLogEvents : LogEventType
    {
        public override string Prefix => "APP";

        public ApplicationLogEvents(int code) : base(code)
        {
        }

        /// <summary>
        /// Every read builds a new instance, so two reads are never the same object. A new event
        /// takes the next free number, which is 9.
        /// </summary>
        public static ApplicationLogEvents QueueTimeout => new ApplicationLogEvents(1);
        public static ApplicationLogEvents QueueStateChangeError => new ApplicationLogEvents(2);
        public static ApplicationLogEvents LocalizationResourceInvalidFormat => new ApplicationLogEvents(3);
        public static ApplicationLogEvents LocalizationResourceNotFound => new ApplicationLogEvents(4);
        public static ApplicationLogEvents UnableToAddFileToZipFolder => new ApplicationLogEvents(5);
        public static ApplicationLogEvents UnableToAddFileToZipArchive => new ApplicationLogEvents(6);
        public static ApplicationLogEvents InvalidStartOfDay => new ApplicationLogEvents(7);
        public static ApplicationLogEvents DomainEventHandlerException => new ApplicationLogEvents(8);
    }
}
