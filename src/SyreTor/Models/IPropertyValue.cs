/*
 * Untyped get and set pair for a value passed as object.
 */
namespace SyreTor.Models
{
    public interface IPropertyValue
    {
        void SetValue(object value);
        object GetValue();
    }
}
