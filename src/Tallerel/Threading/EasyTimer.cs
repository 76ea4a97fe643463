using System;
using System.Threading;

namespace Tallerel.Threading
{
    public static class EasyTimer
    {
        /// <summary>
        /// Runs method every interval until the returned object is disposed.
        /// </summary>
        public static IDisposable SetInterval(Action method, TimeSpan interval)
        {
            return new Timer(_ => method(), null, interval, interval);
        }
    }
}
