using System;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Messaging;
using Cyrotor.Interop.Steamworks;

/// <summary>
/// Contract shared by game interfaces: a state machine whose transitions are re-raised to
/// subscribers, plus a per-frame Update.
/// </summary>
public interface IGameInterface : IDisposable
{
    // Events
    event EventHandler<FiniteStateChangeEventArgs> StateChange;

    // Properties
    FiniteState CurrentState { get; }
    SteamID SteamIDUser { get; }
    Game Game { get; }

    // Methods
    /// <summary>
    /// Because parameters uses params, callers may pass nothing, and it then arrives as an empty
    /// array rather than null.
    /// </summary>
    void PostStateChange(Type type, params object[] parameters);
    void SendMessageToServer(ref Message message);
    void Update();
}
