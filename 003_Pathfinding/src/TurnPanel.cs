/*
 * Shows the dungeon level and turn count and refreshes on turn and game mode changes; a turn
 * change also plays a glow. In action mode the action-mode animation repeats, and leaving that
 * mode clears its repeat flag rather than stopping it.
 */
using UnityEngine;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Framework;

[ScriptPath("Gui/Panel/Game")]
public class TurnPanel : GuiPanel
{
    [SerializeField]
    private AgePrimitiveLabel turnCountLabel;

    [SerializeField]
    private AgePrimitiveLabel levelNumberLabel;

    [SerializeField]
    private AgeModifier glowMod;

    [SerializeField]
    private AgeModifier actionModeMod;

    public override void RefreshContent()
    {
        base.RefreshContent();Dungeon dungeon = SingletonManager.Get<Dungeon>();
        levelNumberLabel.Text = dungeon.Level.ToString();
        // The turn shown is one less than dungeon.Turn, so Turn 1 puts 0 in place of $Turn.
        turnCountLabel.Text = AgeLocalizer.Instance.LocalizeString("%TurnCount").Replace("$Turn", (dungeon.Turn - 1).ToString());

        if (dungeon.CurrentGameMode == GameMode.Action)
        {
            // Starts the animation only when it is idle or not yet repeating, so a refresh does
            // not restart an animation that is already looping.
            if (!actionModeMod.IsStarted() || !actionModeMod.Repeating)
            {
                actionModeMod.StartAnimation();
            }
            actionModeMod.Repeating = true;
        }
        else
        {
            if (actionModeMod.IsStarted())
            {
                actionModeMod.Repeating = false;
            }
        }
    }
    

    public override void Load()
    {
        base.Load();

        IGameEventService gameEventService = Services.GetService<IGameEventService>();
        gameEventService.OnDungeonTurnChanged += new DungeonTurnChangedEventHandler(OnDungeonTurnChanged);
        gameEventService.OnGameModeChanged += new GameModeChangedEventHandler(OnGameModeChanged);
    }

    private void OnDungeonTurnChanged()
    {
        RefreshContent();
        glowMod.StartAnimation();
    }

    private void OnGameModeChanged()
    {
        RefreshContent();
    }
}
