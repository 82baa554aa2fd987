/*
 * Base for orders that carry an empire index. Packing appends the index after the base fields, and
 * unpacking reads it back in the same order.
 */
using System.IO;
using System.Net;


using Cyrotor.Unity.Game.Orders;


public abstract class Order : Cyrotor.Unity.Game.Orders.Order
{
    [Cyrotor.Unity.Game.Orders.Order.Flow(Cyrotor.Unity.Game.Orders.Order.Control.Additional)]
    public int EmpireIndex { get; private set; }

    public Order(int empireIndex)
    {
        EmpireIndex = empireIndex;
    }

    public override void Pack(BinaryWriter writer)
    {
        base.Pack(writer);
        // Written in network byte order and converted back on read, so the 4-byte value means the
        // same on every machine.
        writer.Write(IPAddress.HostToNetworkOrder(this.EmpireIndex));
    }

    public override void Unpack(BinaryReader reader)
    {
        base.Unpack(reader);
        this.EmpireIndex = IPAddress.NetworkToHostOrder(reader.ReadInt32());
    }
}
