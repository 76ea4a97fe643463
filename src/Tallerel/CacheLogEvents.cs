/*
 * Log event codes under the CACHE prefix, with one event, code 1.
 */
namespace Tallerel
{
    public class CacheLogEvents : LogEventType
    {
        public override string Prefix => "CACHE";

        public CacheLogEvents(int code) : base(code)
        {
        }

        public static CacheLogEvents CacheItemRemoved => new CacheLogEvents(1);
    }
}
