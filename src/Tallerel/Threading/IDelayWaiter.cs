/*
 * Waits for a given time span.
 */
using System;

namespace Tallerel.Threading
{
    public interface IDelayWaiter
    {
        void Wait(TimeSpan timeout);
    }
}
