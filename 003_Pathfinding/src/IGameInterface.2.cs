using System;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Messaging;
using Cyrotor.Interop.Steamworks;

public interface IGameInterface : IDisposable
{
    event EventHandler<FiniteStateChangeEventArgs> StateChange;

    FiniteState CurrentState { get; }

    SteamID SteamIDUser { get; }

    Game Game { get; }

    /// <summary>
    /// Because parameters uses params, callers may pass nothing, and it then arrives as an empty
    /// array rather than null.
    /// </summary>
    void PostStateChange(Type type, params object[] parameters);

    void SendMessageToServer(ref Message message);
}
