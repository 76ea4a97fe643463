/*
 * Only an explicit year count is offered, closed by Years().
 */
namespace SyreTor.Models.Recurrency.Fluent
{
    public interface IYearlyIntervalSpecifier
    {
        IYearlyIntervalFinalizer InEvery(int years);
    }
}
