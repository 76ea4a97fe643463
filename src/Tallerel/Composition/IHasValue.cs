/*
 * Exposes one read-only value of type T.
 */
namespace Tallerel.Composition
{
	public interface IHasValue<T>
	{
		T Value { get; }
	}
}
