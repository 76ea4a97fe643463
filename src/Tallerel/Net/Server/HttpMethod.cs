/*
 * Names POST and PUT, numbered from 1 so that the default value zero matches neither.
 */
namespace Tallerel.Net.Server
{
    public enum HttpMethod
    {
        POST = 1, PUT = 2
    }
}
