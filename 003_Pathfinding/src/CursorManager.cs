/*
 * Sets up mouse-cursor handling for the dungeon. After its base services are bound, the manager
 * switches to DungeonCursor, whose mask limits pointer picking to five named layers. CursorTarget
 * shows a hover texture when the pointer enters its object and restores the default cursor on
 * exit. Subclasses override IsActive, which gates both handlers, and GetHoverCursorTexture.
 */
using System.Collections;
using UnityEngine;
using Cyrotor.Unity.View;
using Cyrotor.Unity.Framework;

public class CursorManager : Cyrotor.Unity.View.CursorManager
{
    public override IEnumerator BindServices()
    {
        yield return base.BindServices();

        this.ChangeCursor(typeof(DungeonCursor));
    }
}

public class CursorTarget : Cyrotor.Unity.View.CursorTarget
{
    [SerializeField]
    protected Texture2D hoverCursorTexture;

    protected Cyrotor.Unity.Gui.IGuiService guiManager;

    protected override void Awake()
    {
        base.Awake();

        // guiManager is only set here, so the enter and exit handlers depend on Awake having run.
        guiManager = Services.GetService<Cyrotor.Unity.Gui.IGuiService>();
    }

    protected virtual bool IsActive()
    {
        return true;
    }

    protected virtual Texture2D GetHoverCursorTexture()
    {
        return this.hoverCursorTexture;
    }

    protected override void OnCursorEnter()
    {
        // An inactive target also skips the base handler, not just the cursor change.
        if (!IsActive())
        {
            return;
        }

        base.OnCursorEnter();

        Texture2D texture2D = this.GetHoverCursorTexture();
        if (texture2D != null)
        {
            this.guiManager.ChangeCursor(texture2D, CursorMode.Auto);
        }
    }


    protected override void OnCursorExit()
    {
        if (!IsActive())
        {
            return;
        }

        base.OnCursorExit();

        // The default is restored only when a hover texture exists, matching enter, which changes
        // nothing without one.
        if (this.GetHoverCursorTexture() != null)
        {
            this.guiManager.ChangeCursorToDefault();
        }
    }
}

public class DungeonCursor : Cyrotor.Unity.View.Cursor
{
    public DungeonCursor()
    {
        base.LayerMask =
          1 << UnityEngine.LayerMask.NameToLayer("Hero") |
          1 << UnityEngine.LayerMask.NameToLayer("CamDragSupport") |
          1 << UnityEngine.LayerMask.NameToLayer("MajorModule") |
          1 << UnityEngine.LayerMask.NameToLayer("MinorModule") |
          1 << UnityEngine.LayerMask.NameToLayer("Door");

        base.TraverseAll = true;
    }
}
