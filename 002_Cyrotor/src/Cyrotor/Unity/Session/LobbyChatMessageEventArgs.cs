/*
 * Event data for a lobby chat message: its text and the SteamID of the user who sent it.
 */
using System;

namespace Cyrotor.Unity.Session
{
    public class LobbyChatMessageEventArgs : EventArgs
    {
        public LobbyChatMessageEventArgs()
        {
        }
        public LobbyChatMessageEventArgs(string message, Cyrotor.Interop.Steamworks.SteamID steamIDUser)
        {
            Message = message;
            SteamIDUser = steamIDUser;
        }
        /// <summary>
        /// Wraps a raw 64-bit Steam id in a SteamID, for callers that hold only the number.
        /// </summary>
        public LobbyChatMessageEventArgs(string message, ulong steamIDUser)
        {
            Message = message;
            SteamIDUser = new Cyrotor.Interop.Steamworks.SteamID(steamIDUser);
        }
        public string Message
        {
            get;
            private set;
        }
        public Cyrotor.Interop.Steamworks.SteamID SteamIDUser
        {
            get;
            private set;
        }
    }
}
