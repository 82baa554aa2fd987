using System;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Messaging;

namespace Cyrotor.Unity.Steam
{
    /// <summary>
    /// Receives the peer-to-peer packets of Steam and raises each as the message class registered
    /// for its ID.
    /// </summary>
    public interface ISteamNetworkingService : IService
    {
        event EventHandler<SteamNetworkingMessageReceivedEventArgs> MessageReceived;

        void RegisterMessageClass(Type messageClass);

        void RegisterMessageClass<T>() where T : Message;

        void UnregisterMessageClass(Type messageClass);

        void UnregisterMessageClass<T>() where T : Message;
    }
}
