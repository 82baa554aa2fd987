using System;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;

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
    Game Game { get; }

    // Methods
    void PostStateChange(Type type, params object[] parameters);
    void Update();
}
