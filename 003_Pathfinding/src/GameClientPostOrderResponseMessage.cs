/*
 * Client acknowledgement that an order finished, identified by its serial; GameClient.ProcessOrder
 * sends it.
 */
using Cyrotor.Unity.Messaging;

public class GameClientPostOrderResponseMessage : GameClientMessage
{
    // Methods
    public GameClientPostOrderResponseMessage() :
        base(GameClientMessageID.PostOrderResponse)
    {
    }

    /// <summary>
    /// Sets only the serial; the parameterless form leaves it 0 until Unpack reads it.
    /// </summary>
    public GameClientPostOrderResponseMessage(ulong orderSerial) :
        base(GameClientMessageID.PostOrderResponse)
    {
        this.OrderSerial = orderSerial;
    }

    //Properties
    public ulong OrderSerial { get; private set; }

    protected override void Pack(BinaryWriter writer)
    {
        base.Pack(writer);
        writer.Write(this.OrderSerial);
    }

    /// <summary>
    /// Reads the serial where Pack wrote it, right after the base fields.
    /// </summary>
    protected override void Unpack(BinaryReader reader)
    {
        base.Unpack(reader);
        this.OrderSerial = reader.ReadUInt64();
    }
}
