/*
 * Out-of-game runtime state that, on entry, asks the view service (when it exists) to switch to
 * the out-game view.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.View;

public class RuntimeState_OutGame : RuntimeState
{
    public override void Begin(params object[] parameters)
    {
        base.Begin(parameters);

        IViewService viewService = Services.GetService<IViewService>();
        if (viewService != null)
        {
            viewService.PostViewChange(typeof(OutGameView));
        }
    }
}
