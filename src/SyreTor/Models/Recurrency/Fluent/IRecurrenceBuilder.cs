/*
 * Root of the fluent chain: fixed dates go straight to IOccurenceGenerator, while each frequency
 * opens its own builder.
 */
using System;

namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IRecurrenceBuilder
    {
        IOccurenceGenerator OnTheseSpecificDates(params DateTime[] dates);

        IDailyRecurrenceBuilder Daily();
        IWeeklyRecurrenceBuilder Weekly();
        IMonthlyRecurrenceBuilder Monthly();
        IYearlyRecurrenceBuilder Yearly();
    }
}
