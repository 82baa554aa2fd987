/*
 * Victory panel that, when shown, writes the dungeon score and total time, starts its child
 * texture loaders and switches the music to the game-over theme. Its main menu button goes back to
 * the main menu and hides the panel.
 */
using UnityEngine;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Framework;

[ScriptPath("Gui/Panel")]
public class VictoryPanel : SingletonGuiPanel
{
    [SerializeField]
    private AgePrimitiveLabel scoreLabel;

    [SerializeField]
    private AgePrimitiveLabel totalTimeLabel;    

    public override void Show(params object[] parameters)
    {
        base.Show(parameters);

        Dungeon dungeon = SingletonManager.Get<Dungeon>();
        DungeonStatistics stats = dungeon.Statistics;

        scoreLabel.Text = dungeon.GetScore() + "pts";
        totalTimeLabel.Text = Utilities.DurationToString(stats.GetStat(DungeonStatistics.Stat_TotalTime), "HH:mm:ss");

        DynamicTextureAutoLoader[] dynamicTextureLoaders = GetComponentsInChildren<DynamicTextureAutoLoader>();
        foreach(var dynamicTextureLoader in dynamicTextureLoaders)
        {
            dynamicTextureLoader.AutoLoad();
        }

        Cyrotor.Unity.Audio.IAudioLayeredMusicService audioLayeredMusicService = Services.GetService<Cyrotor.Unity.Audio.IAudioLayeredMusicService>();
        audioLayeredMusicService.StopAllMusics();
        audioLayeredMusicService.PlayLayeredMusic("MusicGameOver", "MusicGameOver", 0);
    }
    
    private void OnMainMenuButtonClick()
    {
        // The service call comes before Hide, so the return to the main menu is requested while
        // this panel is still visible.
        Services.GetService<IGameControlService>().GoBackToMainMenu();
        Hide();
    }
}
