/*
 * Keeps at most one session, made from SessionClass by reflection, and raises its own
 * SessionChange for Created and Destructed. ReleaseSession clears Session before disposing it. As
 * a result, handlers of the session's Close and ExitSession events already find no current
 * session. Update drives the session each frame, and Releasing releases the session along with the
 * manager.
 */
using System;
using System.Collections;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Session
{
    /// <summary>
    /// Serves ISessionService: holds one session at a time, of SessionClass, and updates it every
    /// frame.
    /// </summary>
    [Diagnostics.Tag("Session")]
    public class SessionManager : Manager, IService, ISessionService
    {
        public SessionManager()
        {
            this.SessionClass = typeof(Session);
        }

        public event EventHandler<SessionChangeEventArgs> SessionChange;

        public Session Session { get; private set; }

        protected Type SessionClass { get; set; }

        public override IEnumerator BindServices()
        {
            yield return base.BindServices();
            Services.AddService<ISessionService>(this);
        }

        /// <summary>
        /// Only one session exists at a time: release the current one first.
        /// </summary>
        public void CreateSession()
        {
            if (this.Session != null)
            {
                throw new InvalidOperationException("The session has already been created; consider releasing the current session first.");
            }

            // SessionClass must be Session or a subclass with a public parameterless constructor;
            // otherwise creation or the cast throws.
            this.Session = (Session)Activator.CreateInstance(this.SessionClass);
            Diagnostics.Log("The session ({0}) has been created.", this.SessionClass);
            this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Created, this.Session));
        }

        public void ReleaseSession()
        {
            if (this.Session == null)
            {
                // Releasing with no session does nothing, so Releasing can call this
                // unconditionally.
                return;
            }

            Session session = this.Session;
            // Clearing Session first makes a ReleaseSession call from a disposal handler return at
            // once instead of disposing twice.
            this.Session = null;
            session.Dispose();
            Diagnostics.Log("The session has been released.");
            this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Destructed, session));
        }

        protected override void Releasing()
        {
            base.Releasing();
            this.ReleaseSession();
        }

        protected virtual void Update()
        {
            if (this.Session != null)
            {
                this.Session.Update();
            }
        }

        private void OnSessionChange(SessionChangeEventArgs e)
        {
            if (this.SessionChange != null)
            {
                this.SessionChange(this, e);
            }
        }
    }
}
