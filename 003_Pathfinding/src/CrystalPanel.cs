/*
 * Context panel placed over a major module or a module slot. It sends the selected hero to unplug
 * the crystal from the module or to plug it into the slot, and hides after either button, on any
 * in-game click and on a change of hero selection.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.View;
using System.Collections;
using UnityEngine;

public class CrystalPanel : SingletonGuiPanel
{
	[SerializeField]
	public AgeTransform UnplugGroup;

	[SerializeField]
	public AgeTransform PlugGroup;

	private MajorModule module;

	private ModuleSlot slot;

	/// <summary>
	/// Follows the module's transform and shows only the unplug group; the module is kept for the
	/// unplug button.
	/// </summary>
	public void DisplayForModule(MajorModule module)
	{
		this.module = module;
		base.GetComponent<GamePositionSync>().GameEntityTfm = module.transform;
		this.UnplugGroup.Visible = true;
		this.PlugGroup.Visible = false;
		this.Show(new object[0]);
	}

	/// <summary>
	/// Follows the slot's transform and shows only the plug group; the slot is kept for the plug
	/// button.
	/// </summary>
	public void DisplayForSlot(ModuleSlot slot)
	{
		this.slot = slot;
		base.GetComponent<GamePositionSync>().GameEntityTfm = slot.transform;
		this.UnplugGroup.Visible = false;
		this.PlugGroup.Visible = true;
		this.Show(new object[0]);
	}

	protected override IEnumerator OnLoad()
	{
		yield return base.OnLoad();
		IGameEventService gameEventManager = Services.GetService<IGameEventService>();
		gameEventManager.OnInGameClickDown += new InGameClickDownEventHandler(this.OnInGameClickDown);
		gameEventManager.OnHeroSelectionChanged += new HeroSelectionEventHandler(this.OnHeroSelectionChanged);
		yield break;
	}

	private void OnUnplugButtonClicked()
	{
		Diagnostics.Assert(this.module != null);
		Diagnostics.Assert(Hero.SelectedHero != null, "No selected hero");
		Hero.SelectedHero.MoveToCrystal(this.module);
		this.Hide(false);
	}

	/// <summary>
	/// The hero is sent only when carrying the crystal; otherwise a message is logged, and the
	/// panel hides either way.
	/// </summary>
	private void OnPlugButtonClicked()
	{
		Diagnostics.Assert(this.slot != null);
		Diagnostics.Assert(Hero.SelectedHero != null, "No selected hero");
		if (Hero.SelectedHero.HasCrystal)
		{
			Hero.SelectedHero.MoveToCrystalSlot(this.slot);
		}
		else
		{
			Diagnostics.Log("Selected hero must have the crystal");
		}
		this.Hide(false);
	}

	private void OnInGameClickDown(MouseButton mouseButton)
	{
		this.Hide(false);
	}

	private void OnHeroSelectionChanged(Hero selectedHero)
	{
		this.Hide(false);
	}
}
