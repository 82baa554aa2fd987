/*
 * Event data that pairs a decoded network message with the Steam ID of the peer that sent it; both
 * values are set once in the constructor.
 */
using System;
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Messaging;

namespace Cyrotor.Unity.Steam
{
    public class SteamNetworkingMessageReceivedEventArgs : EventArgs
    {
        public SteamNetworkingMessageReceivedEventArgs(Message message, SteamID steamIDRemote)
        {
            this.Message = message;
            this.SteamIDRemote = steamIDRemote;
        }
        
        public Message Message { get; private set; }

        public SteamID SteamIDRemote { get; private set; }
    }
}
