using System;
using System.Timers;
using Microsoft.Win32;

namespace Tallerel.Utils
{
    /// <summary>
    /// Timer that will fire events at midnight in the timezone given. May not fire exactly at midnight.
    /// Use 'MidnightTimer.TimerIn(TimeZoneInfo timeInfo)'.
    /// </summary>
    public class MidnightTimer
    {
        private readonly TimeZoneInfo _timeZone;
        private readonly Timer _timer;

        public event EventHandler<DayChangedEventArgs> DayChanged;

        public static MidnightTimer TimerIn(TimeZoneInfo timeZone)
        {
            return new MidnightTimer(timeZone);
        }

        /// <summary>
        /// Fires repeatedly. Each interval is the time left until the next midnight in the zone.
        /// </summary>
        private MidnightTimer(TimeZoneInfo timeZone)
        {
            if (timeZone == null) throw new ArgumentNullException("timeZone");

            _timeZone = timeZone;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so DayChanged handlers
            // run there.
            _timer = new Timer(GetSleepTime());
            _timer.Elapsed += (o, e) =>
            {
                OnDayChanged();
                // Set after raising the event. Setting Interval on a running timer restarts its
                // countdown.
                _timer.Interval = GetSleepTime(); //reschedule interval in case a TimeChanged event changed the interval
            };
            _timer.Start();

            SystemEvents.TimeChanged += (sender, args) =>
            {
                //when the clock changes (for example Daylight Saving Time) we need to reschedule the timer being fired in (possibly) the wrong amount of time.
                _timer.Interval = GetSleepTime();
            };
        }

        private double GetSleepTime()
        {
            //get the current time in the given timezone
            var utcNow = SystemTime.UtcNow();
            var dateTimeNowInTimeZone = DateTimeWithZone.CreateFromUtc(utcNow, _timeZone);

            //get the time at the end of the day in the timezone (will automatically adjust for DST etc)
            var dateTimeTonightInTimeZone = DateTimeWithZone.StartOfTodayInTimeZone(_timeZone).AddDays(1);

            //return the difference between 'now' in the timezone and the end of the day tonight
            return (dateTimeTonightInTimeZone.LocalTime - dateTimeNowInTimeZone.LocalTime).TotalMilliseconds;
        }

        private void OnDayChanged()
        {
            var ev = DayChanged;
            if (ev != null)
            {
                // Sender is null; handlers take the zone from the event args.
                ev(null, new DayChangedEventArgs(_timeZone));
            }
        }
    }

    public class DayChangedEventArgs : EventArgs
    {
        /// <summary>
        /// TimeZone that DayChanged is being sent for
        /// </summary>
        public TimeZoneInfo TimeZone { get; private set; }

        internal DayChangedEventArgs(TimeZoneInfo timeZone)
        {
            TimeZone = timeZone;
        }
    }
}
