/*
 * Event data carrying the connection state a GameClient has just changed to; it cannot be changed
 * after construction.
 */
using System;

public class GameClientConnectionStateChangeEventArgs : EventArgs
{
    // Constructor, destructor
    public GameClientConnectionStateChangeEventArgs(GameClientConnectionState gameClientConnectionState)
    {
        this.GameClientConnectionState = gameClientConnectionState;
    }

    // Properties
    public GameClientConnectionState GameClientConnectionState { get; private set; }
}
