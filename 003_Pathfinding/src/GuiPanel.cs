/*
 * Base panel for the game's GUI. It adds icon size keys, an empty RefreshContent that subclasses
 * override, and ToggleVisibility, which hides a visible panel and otherwise shows it with the
 * given parameters.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Simulation;
using UnityEngine;

public class GuiPanel : global::Cyrotor.Unity.Gui.GuiPanel
{
    public static class IconSize
    {
        /// <summary>
        /// Keys passed to icon lookups such as TryGetTextureFromIcon.
        /// </summary>
        public static StaticString Large = new StaticString("Large");
        public static StaticString Small = new StaticString("Small");
        public static StaticString Tiny = new StaticString("Tiny");
    }

    public virtual void RefreshContent() { }

    public void ToggleVisibility(bool instantHide = false, params object[] showParameters)
    {
        if (this.IsVisible)
        {
            this.Hide(instantHide);
        }
        else
        {
            this.Show(showParameters);
        }
    }
}
