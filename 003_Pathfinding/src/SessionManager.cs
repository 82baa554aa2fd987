/*
 * Session manager that creates sessions of the local Session type and exposes a fixed order
 * execution lag of 0.2 seconds through a static read-only property.
 */
using Cyrotor.Unity.Session;

public class SessionManager : Cyrotor.Unity.Session.SessionManager
{
    public SessionManager() 
    {
        this.SessionClass = typeof(Session);
    }

    /// <summary>
    /// The class is abstract with a protected constructor, so it only holds the static value.
    /// </summary>
    public abstract class Preferences
    {
        private static float orderLagInSecond = 0.2f;

        // Methods
        protected Preferences()
        {
        }

        // Properties
        public static float OrderExecutionLagInSecond
        {
            get
            {
                return orderLagInSecond;
            }
        }
    }
}
