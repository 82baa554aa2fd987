/*
 * Game-side GUI manager that adds a background renderer. InitModal creates the game's own modal
 * manager and publishes it through the static GuiModalPanel.GuiModalManager.
 */
using System;
using Cyrotor;
using Cyrotor.Unity.Gui;

[global::System.Serializable]
public class GuiManager : global::Cyrotor.Unity.Gui.GuiManager
{
    public AgeRenderer BackgroundRenderer;

    protected override void InitModal()
    {
        this.modalManager = new GuiModalManager();
        this.modalManager.Init();
        GuiModalPanel.GuiModalManager = this.modalManager;
    }
}
