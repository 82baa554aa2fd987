/*
 * Read-only event data handed to a ticket's handler: the traced order and the response it was
 * raised with.
 */
using System;
using Cyrotor.Unity.Game.Orders;
using Cyrotor.Unity.Simulation;

public class TicketRaisedEventArgs : EventArgs
{
    // Constructor, destructor
    public TicketRaisedEventArgs(Cyrotor.Unity.Game.Orders.Order order, PostOrderResponse result)
    {
        this.Order = order;
        this.Result = result;
    }

    //Properties
    public Cyrotor.Unity.Game.Orders.Order Order { get; private set; }

    public PostOrderResponse Result { get; private set; }
}
