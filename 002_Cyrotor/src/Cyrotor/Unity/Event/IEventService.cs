/*
 * Takes events through Notify and exposes an EventRaise event for subscribers.
 */
using Cyrotor.Unity.Framework;
using System;

namespace Cyrotor.Unity.Event
{
    public interface IEventService : IService
    {
        event EventHandler<EventRaiseEventArgs> EventRaise;

        void Notify(Event eventToNotify);
    }
}
