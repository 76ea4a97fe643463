/*
 * Numbered from 1, so the default value 0 matches no named member.
 */
namespace SyreTor.Models.Recurrency
{
    public enum IntervalPeriod
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Last = 5,
    }
}
