/*
 * Sends a domain event to every handler the IoC container resolves for its type. A handler's
 * exception is logged, and the remaining handlers still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallerel;

namespace SyreTor.Models.Events
{
    public class DomainEvents
    {
        public static void Raise<T>(T args) where T : IDomainEvent
        {
            foreach (var handler in GetHandlersFor<T>())
            {
                try
                {
                    handler.Handle(args);
                }
                catch (Exception e)
                {
                    Log.Error(ApplicationLogEvents.DomainEventHandlerException,
                        string.Format("Exception caught in Domain Event Handler [{0}]", handler.GetType()), e);
                }
            }
        }

        private static IList<Handles<T>> GetHandlersFor<T>()
        {
            try
            {
                // A ResolveException counts as having no handlers, so raising an event with none
                // registered does nothing.
                return IoC.ResolveAll<Handles<T>>().ToList();
            }
            catch (ResolveException)
            {
                return new List<Handles<T>>();
            }
        }
    }
}
