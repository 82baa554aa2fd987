/*
 * Client message carrying a state's assembly-qualified type name, sent by GameClientState.Begin.
 * GameClient reads the same kind of name from the server's 1103 message to post a state.
 */
using System;
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Messaging;

public class GameClientStateMessage : GameClientMessage
{
    // Methods
    public GameClientStateMessage(Type type)
        : base(GameClientMessageID.State)
    {
        // A null type throws NullReferenceException here.
        this.AssemblyQualifiedName = type.AssemblyQualifiedName;
    }

    // Properties
    public string AssemblyQualifiedName { get; private set; }

    protected override void Pack(BinaryWriter writer)
    {
        base.Pack(writer);
        writer.Write(this.AssemblyQualifiedName);
    }

    /// <summary>
    /// Reads the name in the order Pack wrote it.
    /// </summary>
    protected override void Unpack(BinaryReader reader)
    {
        base.Unpack(reader);
        this.AssemblyQualifiedName = reader.ReadString();
    }
}
