/*
 * Clicking opens or closes the hero stats panel through the game control service, following the
 * state of the toggle fetched in Awake.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Simulation;

public class HeroGroupPanel : GuiPanel
{
    [SerializeField]
    private Texture2D hoverCursorTexture;

    private AgeControlToggle toggle;
    protected override void Awake()
    {
        base.Awake();
        toggle = GetComponent<AgeControlToggle>();
    }

    private void OnHeroesButtonClick()
    {
        Services.GetService<IGameControlService>().SetHeroStatsPanel(toggle.State, true);
    }
}
