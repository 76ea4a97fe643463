/*
 * Checks interval arithmetic on whole-day ranges: overlap, gaps, adjacency, partitioning and
 * joining, plus capping a range's length and projecting its ends into a time zone. The Days helper
 * builds every range from day numbers of one month at midnight, so adjacency means starting at the
 * next day's midnight.
 */
using System;
using Xunit;

namespace Tallerel.Tests.Dates
{
    public class DateTimeRangeTests
    {
        /// <summary>
        /// Both ends fall at midnight, so Days(1, 5) runs from the start of the first day to the
        /// start of the fifth. Ranges built with equal arguments compare equal.
        /// </summary>
        private static DateTimeRange Days(int firstDay, int lastDay)
        {
            return new DateTimeRange(new DateTime(2024, 1, firstDay), new DateTime(2024, 1, lastDay));
        }

        [Fact]
        public void OverlapGapAndAbutting()
        {
            // A shared end day counts as overlap, as does one range lying wholly inside another.
            Assert.True(Days(1, 5).Overlaps(Days(5, 9)));
            Assert.True(Days(1, 9).Overlaps(Days(3, 4)));
            Assert.False(Days(1, 2).Overlaps(Days(3, 4)));

            // The gap runs from the day after the earlier range ends to the day before the later
            // one starts, whichever range is the receiver. Overlapping ranges give an empty gap.
            Assert.Equal(Days(3, 5), Days(1, 2).Gap(Days(6, 9)));
            Assert.Equal(Days(3, 5), Days(6, 9).Gap(Days(1, 2)));
            Assert.True(Days(1, 5).Gap(Days(4, 9)).IsEmpty());

            // Abutting means the second range starts the day after the first ends; a missing day
            // or a shared day both fail the check.
            Assert.True(Days(1, 2).Abuts(Days(3, 4)));
            Assert.False(Days(1, 2).Abuts(Days(4, 5)));
            Assert.False(Days(1, 3).Abuts(Days(3, 5)));
        }

        [Fact]
        public void PartitionAndCombination()
        {
            var whole = Days(1, 9);
            // The order of the parts does not matter. A missing middle piece, or a last day left
            // uncovered, makes the partition fail.
            Assert.True(whole.PartitionedBy(new[] { Days(4, 6), Days(1, 3), Days(7, 9) }));
            Assert.False(whole.PartitionedBy(new[] { Days(1, 3), Days(7, 9) }));
            Assert.False(whole.PartitionedBy(new[] { Days(1, 3), Days(4, 8) }));

            // Abutting pieces are joined in start order into one range, while a gap between them
            // throws.
            Assert.Equal(whole, DateTimeRange.Combination(new[] { Days(5, 9), Days(1, 4) }));
            Assert.Throws<ArgumentException>(() => DateTimeRange.Combination(new[] { Days(1, 2), Days(5, 9) }));
        }

        [Fact]
        public void CapKeepsTheStart()
        {
            var range = new DateTimeRange(new DateTime(2024, 1, 1, 9, 0, 0), new DateTime(2024, 1, 1, 12, 0, 0));
            // Capping shortens from the end only. A cap longer than the range's 180-minute
            // duration returns it unchanged, and a negative cap throws.
            Assert.Equal(new DateTimeRange(range.Start, range.Start.AddHours(1)), range.Cap(TimeSpan.FromHours(1)));
            Assert.Equal(range, range.Cap(TimeSpan.FromHours(5)));
            Assert.Equal(180, range.Duration);
            Assert.Throws<ArgumentOutOfRangeException>(() => range.Cap(TimeSpan.FromHours(-1)));
        }

        [Fact]
        public void ToZonedRangeConvertsUtcEnds()
        {
            var zone = TimeZoneInfo.CreateCustomTimeZone("Plus3", TimeSpan.FromHours(3), "Plus3", "Plus3");
            var utc = new DateTimeRange(new DateTime(2024, 1, 1, 9, 0, 0, DateTimeKind.Utc), new DateTime(2024, 1, 1, 10, 0, 0, DateTimeKind.Utc));
            var zoned = utc.ToZonedRange(zone);
            // UTC ends move by the zone's +3 hours, while ends of unspecified kind are kept as
            // wall-clock values.
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), zoned.Start.LocalTime);
            Assert.Equal(new DateTime(2024, 1, 1, 13, 0, 0), zoned.End.LocalTime);

            var local = new DateTimeRange(new DateTime(2024, 1, 1, 9, 0, 0), new DateTime(2024, 1, 1, 10, 0, 0));
            Assert.Equal(local.Start, local.ToZonedRange(zone).Start.LocalTime);
        }
    }
}
