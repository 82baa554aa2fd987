/*
 * Plain record of one client connection's state, state name and remote Steam id, which converts
 * straight to that id.
 */
using Cyrotor.Interop.Steamworks;

public class GameClientConnection
{
    // Methods
    public GameClientConnection()
    {
    }

    // Properties
    public GameClientConnectionState GameClientConnectionState { get; set; }

    public string GameClientState { get; set; }

    public SteamID SteamIDRemote { get; set; }

    /// <summary>
    /// Converting a null connection throws NullReferenceException, because the id is read from x.
    /// </summary>
    public static implicit operator SteamID(GameClientConnection x)
    {
        return x.SteamIDRemote;
    }
}
