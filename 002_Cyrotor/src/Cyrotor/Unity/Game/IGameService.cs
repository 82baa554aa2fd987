/*
 * Creates and releases the game exposed by Game. It reports creation progress, completion, and
 * lifecycle changes through its events.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Game
{
    using System;

    public interface IGameService : IService
    {
        event EventHandler<CreateGameCompleteEventArgs> CreateGameComplete;

        event EventHandler<CreateGameProgressChangeEventArgs> CreateGameProgressChange;

        event EventHandler<GameChangeEventArgs> GameChange;

        IGame Game { get; }

        void CreateGame();

        void ReleaseGame();
    }
}
