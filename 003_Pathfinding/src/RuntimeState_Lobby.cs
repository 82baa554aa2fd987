/*
 * Lobby runtime state that stores its parameters and replaces any session with a new single-mode
 * session, without asking for a view change.
 */
using Cyrotor.Unity.Session;
using Cyrotor.Unity.Framework;

public class RuntimeState_Lobby : RuntimeState
{ 
    public object[] Parameters { get; private set; }

    public override void Begin(params object[] parameters)
    {
        base.Begin(parameters);
        this.Parameters = parameters;

        // Create and open a session
        sessionService = Services.GetService<ISessionService>();
        if (sessionService != null)
        {
            // Subscribing before ReleaseSession and CreateSession lets this state see the Created
            // notification and open the new session.
            sessionService.SessionChange += new System.EventHandler<SessionChangeEventArgs>(SessionService_SessionChange);
            sessionService.ReleaseSession();
            sessionService.CreateSession();
        }
    }

    private ISessionService sessionService;

    /// <summary>
    /// Ending unsubscribes, releases the session and clears the reference, so a second End does
    /// nothing more.
    /// </summary>
    public override void End(bool abort)
    {
        base.End(abort);

        if (sessionService != null)
        {
            sessionService.SessionChange -= new System.EventHandler<SessionChangeEventArgs>(SessionService_SessionChange);
            sessionService.ReleaseSession();
            sessionService = null;
        }
    }

    private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
    {
        // Only Created is handled; all other actions are ignored.
        switch (e.Action)
        {
            case SessionChangeAction.Created:
                // Open the session as soon as it's created
                Cyrotor.Diagnostics.Log("The session has been created; opening the session in 'Single' mode (default)...");
                e.Session.Open(SessionMode.Single);
                break;
        }
    }
}
