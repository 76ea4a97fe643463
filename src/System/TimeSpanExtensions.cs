/*
 * NextHour rounds down to a whole hour and adds one, so 2:30 and 2:00 both give 3:00.
 */
namespace System
{
    public static class TimeSpanExtensions
    {
        public static TimeSpan NextHour(this TimeSpan value)
        {
            return TimeSpan.FromHours(Math.Floor(value.TotalHours) + 1);
        }

        public static TimeSpan AddMinutes(this TimeSpan value, int minutes)
        {
            return value.Add(TimeSpan.FromMinutes(minutes));
        }
    }
}
