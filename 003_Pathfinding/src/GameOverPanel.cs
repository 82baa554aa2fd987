/*
 * End-of-game screen. Show fills the score and statistics labels from the Dungeon singleton, asks
 * each DynamicTextureAutoLoader among its children to load, and switches the music to the
 * game-over track. Continue returns to the main menu and then hides the panel.
 */
using UnityEngine;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Social;
using Cyrotor.Unity.Framework;

public class GameOverPanel : SingletonGuiPanel{

    [SerializeField]
    private AgePrimitiveLabel scoreLabel;

    [SerializeField]
    private AgePrimitiveLabel totalTimeLabel;

    [SerializeField]
    private AgePrimitiveLabel mobCountLabel;

    [SerializeField]
    private AgePrimitiveLabel doorCountLabel;

    public override void Show(params object[] parameters) {
        base.Show(parameters);

		Dungeon dungeon = SingletonManager.Get<Dungeon>();
		DungeonStatistics statistics = dungeon.Statistics;

        // The score gets a "pts" suffix, so 120 shows as "120pts"; total time is formatted with
        // the HH:mm:ss pattern.
        scoreLabel.Text = dungeon.GetScore() + "pts";
        totalTimeLabel.Text = Utilities.DurationToString(statistics.GetStat(DungeonStatistics.Stat_TotalTime), "HH:mm:ss");
        mobCountLabel.Text = statistics.GetStat(DungeonStatistics.Stat_KillCount).ToString();
        doorCountLabel.Text = statistics.GetStat(DungeonStatistics.Stat_OpenedDoorCount).ToString();

        DynamicTextureAutoLoader[] dynamicTextureAutoLoaders = GetComponentsInChildren<DynamicTextureAutoLoader>();
        foreach (DynamicTextureAutoLoader dynamicTextureAutoLoader in dynamicTextureAutoLoaders)
        {
            dynamicTextureAutoLoader.AutoLoad();
        }

        IAudioLayeredMusicService musicService = Cyrotor.Unity.Framework.Services.GetService<IAudioLayeredMusicService>();
        // All music is stopped first, so only the game-over layer plays.
        musicService.StopAllMusics();
        musicService.PlayLayeredMusic("MusicGameOver", "MusicGameOver", 0);
    }

    private void OnClickContinue()
    {
        Services.GetService<IGameControlService>().GoBackToMainMenu();
        Hide();
    }
}
