/*
 * Lets a query object run itself against a data context; TResult is covariant.
 */
namespace SyreTor.Commons
{
	public interface IQuery<out TResult>
	{
		TResult Execute(IDataContext context);
	}
}
