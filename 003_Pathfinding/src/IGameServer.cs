/*
 * Game server that can be disposed and sends messages to its clients.
 */
using System;
using Cyrotor.Unity.Messaging;

public interface IGameServer : IDisposable, IGameInterface
{
    /// <summary>
    /// The message is passed by reference.
    /// </summary>
    void SendMessageToClients(ref Message message);
}
