/*
 * End-of-level summary. On show it fills labels from dungeon statistics (level and total time as
 * HH:mm:ss, kill count, opened door count) and from the food, industry and science stocks.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using UnityEngine;

public class EndLevelPanel : SingletonGuiPanel
{
	[SerializeField]
	private AgePrimitiveLabel levelTimeLabel;

	[SerializeField]
	private AgePrimitiveLabel totalTimeLabel;

	[SerializeField]
	private AgePrimitiveLabel mobCountLabel;

	[SerializeField]
	private AgePrimitiveLabel doorCountLabel;

	[SerializeField]
	private AgePrimitiveLabel foodStockLabel;

	[SerializeField]
	private AgePrimitiveLabel industryStockLabel;

	[SerializeField]
	private AgePrimitiveLabel scienceStockLabel;

	public override void Show(params object[] parameters)
	{
		base.Show(parameters);
		Dungeon dungeon = SingletonManager.Get<Dungeon>(true);
		DungeonStatistics statistics = dungeon.Statistics;
		this.levelTimeLabel.Text = Utilities.DurationToString(statistics.GetStat(DungeonStatistics.Stat_LevelTime), "HH:mm:ss");
		this.totalTimeLabel.Text = Utilities.DurationToString(statistics.GetStat(DungeonStatistics.Stat_TotalTime), "HH:mm:ss");
		this.mobCountLabel.Text = statistics.GetStat(DungeonStatistics.Stat_KillCount).ToString();
		this.foodStockLabel.Text = dungeon.FoodStock.ToString();
		this.industryStockLabel.Text = dungeon.IndustryStock.ToString();
		this.scienceStockLabel.Text = dungeon.ScienceStock.ToString();
		this.doorCountLabel.Text = statistics.GetStat(DungeonStatistics.Stat_OpenedDoorCount).ToString();
	}

	/// <summary>
	/// Hides the EndLevelScreen singleton rather than this panel, then asks the game control
	/// service for the next level.
	/// </summary>
	private void OnClickContinue()
	{
		SingletonManager.Get<EndLevelScreen>(true).Hide(false);
		Services.GetService<IGameControlService>().NextLevel();
	}
}
