using System;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Session
{
    /// <summary>
    /// Holds the one session of play: creates it, releases it and tells of both.
    /// </summary>
    public interface ISessionService : IService
    {
        event EventHandler<SessionChangeEventArgs> SessionChange;

        Session Session { get; }

        void CreateSession();

        void ReleaseSession();
    }
}
