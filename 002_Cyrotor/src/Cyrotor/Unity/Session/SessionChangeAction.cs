namespace Cyrotor.Unity.Session
{
    /// <summary>
    /// What happened to a session. The session service raises Created, Joined and Destructed; the
    /// session raises Opening, Opened, Close and, when it is released, ExitSession.
    /// </summary>
    public enum SessionChangeAction
    {
        Created,
        Opening,
        Opened,
        Joined,
        Close,
        ExitSession,
        Destructed,
    }
}
