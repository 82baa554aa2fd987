/*
 * Sends orders to the server through the game interface given at construction, but only once a
 * player ID is set. The second overload also asks a game client to trace the order and hand back a
 * ticket.
 */
using System;

using Cyrotor;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Game.Orders;
using Cyrotor.Unity.Simulation.Advanced;
using Cyrotor.Unity.Messaging;



public class PlayerController : Cyrotor.Unity.Game.PlayerController
{
    public IGameInterface GameInterface { get; private set; }

    public PlayerController(IGameInterface gameInterface)
    {
        if (gameInterface == null)
        {
            // The interface is required because every post goes through it.
            throw new ArgumentNullException("The game interface argument must not be null.");
        }

        this.GameInterface = gameInterface;
    }

    public void PostOrder(Cyrotor.Unity.Game.Orders.Order order)
    {
        // With no player ID, the order is dropped without any notice.
        if (!string.IsNullOrEmpty(base.PlayerID))
        {
            Message message = new GameClientPostOrderMessage(order);
            this.GameInterface.SendMessageToServer(ref message);
        }
    }

    public void PostOrder(Cyrotor.Unity.Game.Orders.Order order, out Ticket ticket, EventHandler<TicketRaisedEventArgs> eventHandler = null)
    {
        // The ticket stays null if nothing is sent or if the interface is not a game client.
        ticket = null;
        if (!string.IsNullOrEmpty(base.PlayerID))
        {
            Message message = new GameClientPostOrderMessage(order);
            this.GameInterface.SendMessageToServer(ref message);
            if (this.GameInterface is IGameClient)
            {
                (this.GameInterface as IGameClient).Trace(order, out ticket, eventHandler);
            }
        }
    }
}
