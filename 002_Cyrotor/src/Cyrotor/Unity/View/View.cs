namespace Cyrotor.Unity.View
{
    using System.Collections;

    using Cyrotor.Unity.Framework;

    /// <summary>
    /// A way of showing the game (menus, loading, the game itself) that the view manager focuses. It
    /// is loaded once, before its first focus. A static view stays once left; the others are
    /// destroyed and made again when next posted.
    /// </summary>
    [Diagnostics.TagAttribute("View")]
    public class View : Behaviour
    {
        public bool Focused { get; private set; }

        public bool Static { get; protected set; }

        public virtual void Focus(bool focused)
        {
            this.Focused = focused;
        }

        protected internal virtual IEnumerator Load()
        {
            yield break;
        }
    }
}
