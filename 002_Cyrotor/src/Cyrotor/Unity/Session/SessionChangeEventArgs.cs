using System;

namespace Cyrotor.Unity.Session
{
    /// <summary>
    /// What happened to a session, and that session.
    /// </summary>
    public class SessionChangeEventArgs : EventArgs
    {
        public SessionChangeEventArgs(SessionChangeAction action, Session session)
        {
            this.Action = action;
            this.Session = session;
        }

        public SessionChangeAction Action { get; private set; }

        public Session Session { get; private set; }
    }
}
