/*
 * Event data that wraps the SteamShutdown value belonging to a shutdown request; it is read-only
 * after construction.
 */
using System;
using Cyrotor.Interop.Steamworks;

namespace Cyrotor.Unity.Steam
{
    public class SteamShutdownRequestedEventArgs : EventArgs
    {
        public SteamShutdownRequestedEventArgs(SteamShutdown message)
        {
            this.Message = message;
        }

        public SteamShutdown Message { get; private set; }
    }
}
