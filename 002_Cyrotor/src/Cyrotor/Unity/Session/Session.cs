using System;
using System.Collections.Generic;
using System.Globalization;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Session
{
    /// <summary>
    /// A session of play, made by the session service, which updates it every frame. Its state
    /// machine holds the states that the game registers. Opened in single mode, the session hosts
    /// the game and has no Steam lobby: it is opened on the Update that follows Open, and its
    /// lobby data stay with it.
    /// </summary>
    public class Session : IDisposable
    {
        private readonly Dictionary<string, string> lobbyData = new Dictionary<string, string>();
        private bool opening;
        private bool disposed;

        public Session()
        {
            this.FiniteStateMachine = new FiniteStateMachine();
        }

        public event EventHandler<SessionChangeEventArgs> SessionChange;

        public bool IsHosting { get; private set; }

        public bool IsOpened { get; private set; }

        public SessionMode SessionMode { get; private set; }

        protected FiniteStateMachine FiniteStateMachine { get; private set; }

        public void Open(SessionMode sessionMode)
        {
            this.SessionMode = sessionMode;
            this.IsHosting = true;
            this.opening = true;
            this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Opening, this));
        }

        /// <summary>
        /// Ends the current state and tells Close; a session that is not open is left alone.
        /// </summary>
        public void Close()
        {
            if (!this.IsOpened && !this.opening)
            {
                return;
            }

            this.opening = false;
            this.IsOpened = false;
            this.IsHosting = false;
            this.FiniteStateMachine.Abort();
            this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Close, this));
        }

        public void PostStateChange(Type type, params object[] parameters)
        {
            this.FiniteStateMachine.PostStateChange(type, parameters);
        }

        public void SetLobbyData(string key, object data)
        {
            this.lobbyData[key] = Convert.ToString(data, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs the state machine, then completes an opening (posted states begin on the next
        /// Update).
        /// </summary>
        public virtual void Update()
        {
            this.FiniteStateMachine.Update();
            if (this.opening)
            {
                this.opening = false;
                this.IsOpened = true;
                Diagnostics.Log("The session is opened in '{0}' mode.", this.SessionMode);
                this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Opened, this));
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Closes the session, then tells ExitSession so that what stands on it lets go.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.Close();
                    this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.ExitSession, this));
                }

                this.disposed = true;
            }
        }

        protected virtual void OnSessionChange(SessionChangeEventArgs e)
        {
            if (this.SessionChange != null)
            {
                this.SessionChange(this, e);
            }
        }
    }
}
