namespace Cyrotor.Unity.Event
{
    /// <summary>
    /// A named event sent through the event service; notifications are mapped by its name.
    /// </summary>
    public class Event
    {
        public Event(StaticString eventName)
        {
            this.EventName = eventName;
        }

        public StaticString EventName { get; private set; }
    }
}
