/*
 * Event data with no fields; the event itself is the whole signal.
 */
using System;

namespace Cyrotor.Unity.Steam
{
    public class SteamShutdownEventArgs : EventArgs
    {
    }
}
