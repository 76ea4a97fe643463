/*
 * Reports whether processing is running and declares an event for changes to that state.
 */
using System;

namespace Tallerel.Processing
{
    public interface IProcessor
    {
        event EventHandler<ProcessesingStateChangedEvent> ProcessingStateChanged;
        Boolean IsProcessing { get; }
    }
}
