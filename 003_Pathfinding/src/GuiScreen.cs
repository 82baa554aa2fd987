/*
 * Game-side screen base; RefreshContent does nothing unless a subclass overrides it.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using UnityEngine;

public class GuiScreen : global::Cyrotor.Unity.Gui.GuiScreen
{
    public virtual void RefreshContent() { }
}
