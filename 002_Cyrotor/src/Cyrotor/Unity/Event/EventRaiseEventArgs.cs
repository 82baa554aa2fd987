using System;

namespace Cyrotor.Unity.Event
{
    /// <summary>
    /// Carries the event the event service has raised.
    /// </summary>
    public class EventRaiseEventArgs : EventArgs
    {
        public EventRaiseEventArgs(Event raisedEvent)
        {
            this.RaisedEvent = raisedEvent;
        }

        public Event RaisedEvent { get; private set; }
    }
}
