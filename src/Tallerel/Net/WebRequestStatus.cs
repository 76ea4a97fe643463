/*
 * Reports a web request outcome as OK or ERROR.
 */
namespace Tallerel.Net
{
    public enum WebRequestStatus
    {
        OK,
        ERROR,
    }
}
