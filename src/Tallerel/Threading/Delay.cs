/*
 * Blocks the calling thread for the given time through Thread.Sleep.
 */
using System;
using System.Threading;

namespace Tallerel.Threading
{
    public static class Delay
    {
        public static void Wait(TimeSpan timeout)
        {
            Thread.Sleep(timeout);
        }
    }
}
