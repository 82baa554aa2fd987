/*
 * Game client that can be disposed and traces an order, returning a Ticket.
 */
using System;
using Cyrotor.Unity.Game.Orders;

public interface IGameClient : IDisposable, IGameInterface
{
    /// <summary>
    /// The event handler is optional and defaults to null.
    /// </summary>
    void Trace(Cyrotor.Unity.Game.Orders.Order order, out Ticket ticket, EventHandler<TicketRaisedEventArgs> eventHandler = null);
}
