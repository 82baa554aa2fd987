/*
 * Runtime state for a game. On entry it asks for the loading view, stores its parameters, and
 * replaces any session with a new one, which is opened in single mode once the service reports it
 * created. On exit it unsubscribes and releases the session.
 */
using Cyrotor.Unity.Session;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View;

public class RuntimeState_Game : RuntimeState
{
    public object[] Parameters { get; private set; }

    public override void Begin(params object[] parameters)
    {
        base.Begin(parameters);
        this.Parameters = parameters;
        
        IViewService viewService = Services.GetService<IViewService>();
        if (viewService != null)
        {
            viewService.PostViewChange(typeof(GameLoadingView));
        }

        // Create and open a session
        sessionService = Services.GetService<ISessionService>();
        if (sessionService != null)
        {
            // The handler is attached before CreateSession so that a Created notification raised
            // during creation reaches it.
            sessionService.SessionChange += new System.EventHandler<SessionChangeEventArgs>(SessionService_SessionChange);
            sessionService.ReleaseSession();
            sessionService.CreateSession();
        }
    }

    private ISessionService sessionService;

    public override void End(bool abort)
    {
        base.End(abort);
        
        if (sessionService != null)
        {
            // A new delegate over the same method compares equal, so this removes the handler
            // added in Begin.
            sessionService.SessionChange -= new System.EventHandler<SessionChangeEventArgs>(SessionService_SessionChange);
            sessionService.ReleaseSession();
            sessionService = null;
        }
    }

    private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
    {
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
