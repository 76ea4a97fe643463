/*
 * Internal choices for handling a duplicate: two insert positions, two replace targets, or doing
 * nothing.
 */
namespace Tallerel.Collections
{
    internal enum DuplicatePolicy
    {
        InsertFirst,
        InsertLast,
        ReplaceFirst,
        ReplaceLast,
        DoNothing
    }
}
