/*
 * Identifies an occurrence by its local original start alone, so two instances with the same start
 * compare equal and hash alike, and can act as keys in sets or dictionaries.
 */
using System;

namespace SyreTor.Models.Recurrency.Engine
{
    /// <summary>
    /// One occurrence, known by its local start; equal when the starts are equal.
    /// </summary>
    public class RecurrenceInstance : IEquatable<RecurrenceInstance>
    {
        public RecurrenceInstance(DateTime localOriginalStart)
        {
            LocalOriginalStart = localOriginalStart;
        }

        public DateTime LocalOriginalStart { get; }

        public bool Equals(RecurrenceInstance other)
        {
            return other != null && LocalOriginalStart == other.LocalOriginalStart;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RecurrenceInstance);
        }

        public override int GetHashCode()
        {
            // Hashing only the start agrees with Equals, which compares nothing else.
            return LocalOriginalStart.GetHashCode();
        }
    }
}
