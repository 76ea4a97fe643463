/*
 * Tests a condition on a pair of items of the same type.
 */
namespace Tallerel.Collections
{
	public delegate bool BinaryPredicate<T>(T item1, T item2);
}
