/*
 * Client message that carries an order across the wire. Pack writes the order's assembly-qualified
 * type name followed by the order's own packed fields. Unpack rebuilds an order of that type
 * through its parameterless constructor and lets it read its fields back.
 */
using System;
using Cyrotor;
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Game.Orders;
using Cyrotor.Unity.Math;
using Cyrotor.Unity.Messaging;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Orders;
using UnityEngine;

public class GameClientPostOrderMessage : GameClientMessage
{
    // Methods
    public GameClientPostOrderMessage()
        : base(GameClientMessageID.PostOrder)
    {
    }

    public GameClientPostOrderMessage(Cyrotor.Unity.Game.Orders.Order order) :
        this()
    {
        this.Order = order;
    }

    // Properties
    public Cyrotor.Unity.Game.Orders.Order Order { get; private set; }

    protected override void Pack(BinaryWriter writer)
    {
        base.Pack(writer);

        // A null order is written as an empty name, which Unpack reads as no order.
        if (this.Order != null)
        {
            string typeName = this.Order.GetType().AssemblyQualifiedName;
            writer.Write(typeName);
            // Pack and Unpack must agree: the order's fields follow only a non-empty name,
            // matching the test in Unpack.
            if (!string.IsNullOrEmpty(typeName))
            {
                this.Order.Pack(writer);
            }
        }
        else
        {
            writer.Write(string.Empty);
        }
    }

    protected override void Unpack(BinaryReader reader)
    {
        base.Unpack(reader);

        string typeName = reader.ReadString();
        // An empty name leaves Order null and reads nothing more.
        if (!string.IsNullOrEmpty(typeName))
        {
            try
            {
                Type type = Type.GetType(typeName);
                // Only types deriving from Order are built. An unknown or unrelated name leaves
                // Order null, and the order's packed fields are then not read.
                if (type != null && typeof(Cyrotor.Unity.Game.Orders.Order).IsAssignableFrom(type))
                {
                    this.Order = Activator.CreateInstance(type) as Cyrotor.Unity.Game.Orders.Order;
                    if (this.Order != null)
                    {
                        this.Order.Unpack(reader);
                    }
                }
            }
            catch
            {
                // A failed construction or unpack, such as a type without a parameterless
                // constructor, clears Order before the exception is rethrown.
                this.Order = null;
                throw;
            }
        }
    }
}
