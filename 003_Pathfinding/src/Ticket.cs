/*
 * Handle for one traced order. Building it stamps the order with the next number from a counter
 * shared by all tickets, and raising it records the response and calls the optional handler.
 */
using System;
using Cyrotor;
using Cyrotor.Unity.Game.Orders;
using Cyrotor.Unity.Simulation;

public class Ticket
{
    private static UInt64 counter = 0UL;

    // Constructor, destructor
    public Ticket(Cyrotor.Unity.Game.Orders.Order order)
    {
        this.Order = order;
        // Pre-increment, so after ResetCounter(0) the first ticket gets 1; a null order throws
        // NullReferenceException here.
        this.Order.TicketNumber = ++Ticket.counter;
        this.PostOrderResponse = PostOrderResponse.Processing;
    }

    public Ticket(Cyrotor.Unity.Game.Orders.Order order, EventHandler<TicketRaisedEventArgs> eventHandler) :
        this(order)
    {
        this.EventHandler = eventHandler;
    }

    //Properties
    public bool Raised { get; private set; }

    public PostOrderResponse PostOrderResponse { get; set; }

    public Cyrotor.Unity.Game.Orders.Order Order { get; private set; }

    private EventHandler<TicketRaisedEventArgs> EventHandler { get; set; }

    // Methods
    public static void ResetCounter(UInt64 value = 0L)
    {
        // The next ticket built gets value + 1.
        Ticket.counter = value;
    }

    /// <summary>
    /// Raise may be called more than once, and each call overwrites the response and invokes the
    /// handler again.
    /// </summary>
    public void Raise(PostOrderResponse response)
    {
        this.Raised = true;
        this.PostOrderResponse = response;
        Diagnostics.Log("Ticket number #{0} was raised with response '{1}'.", this.Order.TicketNumber, this.PostOrderResponse);

        if (this.EventHandler != null)
        {
            this.EventHandler(this, new TicketRaisedEventArgs(this.Order, response));
        }
    }
}
