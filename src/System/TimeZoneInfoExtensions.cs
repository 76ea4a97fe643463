/*
 * Extension helpers on TimeZoneInfo that take the current instant from SystemTime.UtcNow and
 * express it in a zone. They also find the start of a local day and the daylight-saving start for
 * a year from the zone's adjustment rules, and build display names and a sorted zone list.
 * StartOfDay relies on the AdjustmentRule overload of the transition lookup to shift a midnight
 * that the zone skips. The display-name helpers parse the parenthesised offset prefix of
 * DisplayName, and DisplayNameFromZone rewrites it with the offset between two zones at the
 * current instant.
 */
using System.Collections.Generic;
using System.Linq;
using Tallerel;

namespace System
{
    public static class TimeZoneInfoExtensions
    {
        public static DateTimeWithZone Now(this TimeZoneInfo timeZoneInfo)
        {
            return DateTimeWithZone.CreateFromUtc(SystemTime.UtcNow(), timeZoneInfo);
        }

        public static DateTimeWithZone NextHour(this TimeZoneInfo timeZoneInfo)
        {
            return new DateTimeWithZone(Now(timeZoneInfo).LocalTime.NextHour(), timeZoneInfo);
        }

        /// <summary>
        /// The range ends at EndOfDay of the start's local time, the last whole millisecond of that
        /// day.
        /// </summary>
        public static DateTimeRangeWithZone Today(this TimeZoneInfo timeZoneInfo)
        {
            var start = CurrentDate(timeZoneInfo);
            var end = new DateTimeWithZone(start.LocalTime.EndOfDay(), timeZoneInfo);
            return new DateTimeRangeWithZone(start, end);
        }

        public static DateTimeWithZone CurrentDate(this TimeZoneInfo timeZoneInfo)
        {
            return DateTimeWithZone.CreateFromUtc(SystemTime.UtcNow(), timeZoneInfo).GetDate();
        }

        /// <summary>
        /// A UTC value only loses its time and is relabelled Unspecified, with no zone conversion.
        /// A Local value is relabelled Unspecified so that its wall-clock date is used in this
        /// zone.
        /// </summary>
        public static DateTime StartOfDay(this TimeZoneInfo timeZoneInfo, DateTime value)
        {
            if (value.Kind == DateTimeKind.Utc)
            {
                return DateTime.SpecifyKind(value.Date, DateTimeKind.Unspecified);
            }
            if (value.Kind == DateTimeKind.Local)
            {
                value = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
            }

            var desiredTime = value.Date;

            // When midnight is skipped by a daylight-saving jump, this finds the adjustment rule
            // covering the date. If that rule's transition falls on this day, it moves forward by
            // the rule's DaylightDelta, so a one-hour jump at midnight gives 01:00. First throws
            // if no rule covers the date.
            if (timeZoneInfo.IsInvalidTime(desiredTime))
            {
                var rule = timeZoneInfo.GetAdjustmentRules().First(r=>new DateTimeRange(r.DateStart, r.DateEnd).Includes(desiredTime));
                if (GetDaylightTimeZoneTransitionStartDate(rule, desiredTime.Year) == desiredTime.Date)
                {
                    return desiredTime.Add(rule.DaylightDelta);
                }

                // Any other invalid midnight is logged, and the invalid value is still returned.
                Log.Error(ApplicationLogEvents.InvalidStartOfDay, "Unable to convert start of day date.", new { Value = desiredTime, Zone = timeZoneInfo.Id });
            }

            return desiredTime;
        }

        public static TimeSpan GetDaylightDelta(this TimeZoneInfo timeZoneInfo, int year)
        {
            // Takes the first rule whose year span covers the year; a zone with no such rule
            // yields a zero delta.
            var adjustmentRule = timeZoneInfo.GetAdjustmentRules().FirstOrDefault(r => r.DateStart.Year <= year && r.DateEnd.Year >= year);
            if (adjustmentRule == null) return TimeSpan.Zero;
            return adjustmentRule.DaylightDelta;
        }

        /// <summary>
        /// Returns the text after the first closing parenthesis, trimmed, so (UTC-05:00) Zone Name
        /// gives Zone Name. Names without a closing parenthesis come back whole.
        /// </summary>
        public static string SimpleDisplayName(this TimeZoneInfo timeZoneInfo)
        {
            var index = timeZoneInfo.DisplayName.IndexOf(')');
            if (index > -1)
            {
                index++;
                return timeZoneInfo.DisplayName.Substring(index, timeZoneInfo.DisplayName.Length - index).Trim();
            }
            return timeZoneInfo.DisplayName;
        }

        public static string DisplayNameFromZone(this TimeZoneInfo timeZoneInfo, TimeZoneInfo timeZoneInfoOffset)
        {
            // TimeSpan.ToString gives hh:mm:ss with a leading minus when negative. Cutting the
            // last three characters leaves -05:00 or 05:30, and a plus is added only for
            // non-negative offsets, giving (UTC-05:00) or (UTC+05:30).
            var baseOffset = timeZoneInfo.BaseUtcOffset.ToString();
            baseOffset = baseOffset.Substring(0, baseOffset.Length - 3);
            var baseOffsetStringToReplace = string.Format(timeZoneInfo.BaseUtcOffset < TimeSpan.Zero ? "(UTC{0})" : "(UTC+{0})", baseOffset);

            // The difference is taken at the current instant, so daylight saving in either zone
            // changes it; a zero difference falls back to the plain name.
            var hours = GetTimeZoneDiff(timeZoneInfo, timeZoneInfoOffset);
            var plusOrMinus = "+";

            if (hours.Ticks == 0)
            {
                return SimpleDisplayName(timeZoneInfo);
            }
            else
            {
                var newOffset = hours.ToString();

                if (newOffset.Contains("-"))
                {
                    plusOrMinus = "-";
                }
                
                // The sign is stored and stripped before the seconds are trimmed, so -03:00:00
                // becomes (-03:00).
                newOffset = newOffset.Replace("-", "");
                newOffset = newOffset.Substring(0, newOffset.Length - 3);
                var newOffsetStringToDisplay = string.Format("({0}{1})", plusOrMinus, newOffset);
                var index = timeZoneInfo.DisplayName.IndexOf(')');

                if (index > -1)
                {
                    // Replace changes nothing when the name's prefix differs from the base offset
                    // text, and the name is then returned as it was.
                    return timeZoneInfo.DisplayName.Replace(baseOffsetStringToReplace, newOffsetStringToDisplay);
                }
                return newOffsetStringToDisplay + " " + timeZoneInfo.DisplayName;
            }
        }

        public static string DisplayNameFromZone(this TimeZoneInfo timeZoneInfo)
        {
            /* Bespoke TimeZoneInfo.DisplayName format
             *  0  (UTC-05:00)
             *  1  Mountain Time (US & Canada)
             */
            var index = timeZoneInfo.DisplayName.IndexOf(')');

            if (index > -1)
            {
                // Drops everything through the closing parenthesis plus the one character after
                // it.
                return timeZoneInfo.DisplayName.Remove(0, index + 2);
            }

            return timeZoneInfo.DisplayName;
        }

        public static List<TimeZoneInfo> ToOrderedTimeZoneList(this List<TimeZoneInfo> timeZones)
        {
            // Sorts the caller's list in place and returns that same list.
            timeZones.Sort((left, right) =>
            {
                var baseUtcOffsetComparison = left.BaseUtcOffset.CompareTo(right.BaseUtcOffset);
                if (baseUtcOffsetComparison != 0)
                {
                    return baseUtcOffsetComparison;
                }

                return string.CompareOrdinal(left.DisplayName, right.DisplayName);
            });

            return timeZones;
        }

        public static DateTime GetDaylightTimeZoneTransition(this TimeZoneInfo timeZone, int year)
        {
            if (!timeZone.SupportsDaylightSavingTime)
                throw new InvalidOperationException("The time zone doesn't support Daylight Saving Time");

            var adjustmentRule = timeZone.GetAdjustmentRules().First(r => r.DateStart.Year <= year && r.DateEnd.Year >= year);
            return adjustmentRule.GetDaylightTimeZoneTransition(year);
        }

        public static DateTime GetDaylightTimeZoneTransitionStartDate(this TimeZoneInfo timeZone, int year)
        {
            return timeZone.GetDaylightTimeZoneTransition(year).Date;
        }

        public static DateTime GetDaylightTimeZoneTransition(this TimeZoneInfo.AdjustmentRule rule, int year)
        {
            if (rule.DateStart.Year > year || rule.DateEnd.Year < year)
                throw new ArgumentException("year must be included in the rule's period", nameof(year));

            if (rule.DaylightTransitionStart.IsFixedDateRule)
            {
                return new DateTime(year, rule.DaylightTransitionStart.Month, rule.DaylightTransitionStart.Day, rule.DaylightTransitionStart.TimeOfDay.Hour, rule.DaylightTransitionStart.TimeOfDay.Minute, rule.DaylightTransitionStart.TimeOfDay.Second, rule.DaylightTransitionStart.TimeOfDay.Millisecond, DateTimeKind.Unspecified);
            }

            var result = new DateTime(year, rule.DaylightTransitionStart.Month, 1, 0, 0, 0, DateTimeKind.Unspecified);

            // Next always moves strictly forward, so the first of the month is kept when it
            // already falls on the wanted weekday.
            if (result.DayOfWeek != rule.DaylightTransitionStart.DayOfWeek)
            {
                result = result.Next(rule.DaylightTransitionStart.DayOfWeek);
            }

            // Steps to the wanted week. For the second Sunday in a month whose day 1 is a
            // Wednesday, Next gives day 5 and adding 7 gives day 12.
            result = result.AddDays(7 * (rule.DaylightTransitionStart.Week - 1));

            // For week 5 in a 30-day month starting on a Wednesday, day 5 plus 28 lands in the
            // next month, so stepping back 7 gives day 26.
            if (result.Month != rule.DaylightTransitionStart.Month)
            {
                // Week 5 means the last such weekday, which may be the fourth.
                result = result.AddDays(-7);
            }

            result = result.Add(rule.DaylightTransitionStart.TimeOfDay.TimeOfDay);

            if (result.Millisecond != 0)
            {
                // Transition times are often stored as 23:59:59.999. Adding 1 ms rolls the result
                // over to the following midnight.
                result = result.AddMilliseconds(1.0);
            }

            return result;
        }

        public static DateTime GetDaylightTimeZoneTransitionStartDate(this TimeZoneInfo.AdjustmentRule rule, int year)
        {
            return rule.GetDaylightTimeZoneTransition(year).Date;
        }

        public static bool IsUtcTimeZone(this TimeZoneInfo timeZone)
        {
            // Compares Id only, so a zone with UTC's offset but another Id does not count.
            return timeZone.Id == TimeZoneInfo.Utc.Id;
        }

        /// <summary>
        /// Wall-clock difference, first minus second, at one shared instant: a zone at UTC-3
        /// against one at UTC-5 gives +2 hours.
        /// </summary>
        private static TimeSpan GetTimeZoneDiff(TimeZoneInfo firstTimeZoneInfo, TimeZoneInfo secondTimeZoneInfo)
        {
            var utcNow = SystemTime.UtcNow();
            var time1 = TimeZoneInfo.ConvertTimeFromUtc(utcNow, firstTimeZoneInfo);
            var time2 = TimeZoneInfo.ConvertTimeFromUtc(utcNow, secondTimeZoneInfo);
            return time1 - time2;
        }
    }
}
