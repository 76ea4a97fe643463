/*
 * Covariant in T, so a visitor of string can serve as a visitor of object.
 */
using System;
namespace SyreTor.Models.Recurrency
{
    public interface IRecurrenceVisitor<out T>
    {
        T Visit(DateTimeRange occurrence);
    }
}
