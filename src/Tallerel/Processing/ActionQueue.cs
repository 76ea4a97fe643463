/*
 * Processing queue whose items are delegates, each run in turn on the queue's single background
 * consumer thread.
 */
using System;
using System.Threading;

namespace Tallerel.Processing
{
    public class ActionQueue : DefaultProcessingQueue<Action>
    {
        public ActionQueue() : this(ApartmentState.Unknown) { }
        public ActionQueue(ApartmentState apartmentState) : base(action => action(), apartmentState) { }
    }
}
