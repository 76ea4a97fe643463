/*
 * Bounds stage: a count leads on to Occurences, an end date to CreateOccurences.
 */
using System;

namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IRecurrenceBoundsSpecifier
    {
        IOccurenceGenerator Create(int numberOfOccurrences);
        IOccurenceGenerator2 Until(DateTime recurrenceEnd);
    }
}
