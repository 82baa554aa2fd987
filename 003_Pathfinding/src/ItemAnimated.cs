/*
 * Adds sprite animation to an item: Init loads its clips and starts the idle clip, gathering start
 * and stop play transition clips, and UpdateRendering switches to the gathering or idle clip once
 * a transition ends. Acquire plays a disappear clip, and destruction waits for it to end.
 */
using System;
using UnityEngine;
using Cyrotor;

public class ItemAnimated : Item
{
	public bool IsPlayingTransitionAnimation { get; private set; }

    [SerializeField]
	protected SpriteAnimationRuntime spriteAnim;

	/// <summary>
	/// Reports Item as the simulation class, so animated items share the simulation class of plain
	/// items.
	/// </summary>
	public override Type GetSimClass()
	{
		return typeof(Item);
	}

	public override void Init(StaticString itemName, Room spawnRoom, ItemType type)
	{
		base.Init(itemName, spawnRoom, type);

		// Gets the sprite frames
		System.Object[] frames = Resources.LoadAll("SpriteAnimations/Items/" + itemName);
		if (frames != null && frames.Length > 0)
		{
			for (int i = 0; i < frames.Length; ++i)
			{
				spriteAnim.AddAnimation((SpriteAnimation)frames[i]);
			}

			spriteAnim.Play("Item", true, string.Empty, false, 1.0f, null);
			spriteAnim.renderer.enabled = true;
		}

		IsPlayingTransitionAnimation = false;
	}

	public override void StartGathering(Hero gatherer)
	{
		base.StartGathering(gatherer);

		spriteAnim.Play("ItemStartGathering", false, null, false, 1.0f, null);
		IsPlayingTransitionAnimation = true;
	}

	public override void StopGathering()
	{
		base.StopGathering();

		spriteAnim.Play("ItemStopGathering", false, null, false, 1.0f, null);
		IsPlayingTransitionAnimation = true;
	}

	public override void Acquire()
	{
		base.Acquire();

		spriteAnim.Play("ItemDisappear", false, null, false, 1.0f, null);
	}

	protected override void UpdateRendering()
	{
		base.UpdateRendering();

		// The follow-up clip is chosen from isBeingGathered at the moment the transition ends, not
		// when it started.
		if (IsPlayingTransitionAnimation && !spriteAnim.IsPlayingAnim)
		{
			// The animation has ended
			if (isBeingGathered)
				spriteAnim.Play("ItemGathering", true, string.Empty, false, 1.0f, null);
			else
				spriteAnim.Play("Item", true, string.Empty, false, 1.0f, null);

			IsPlayingTransitionAnimation = false;
		}
	}

	protected override bool CanBeDestroyed()
	{
		return base.CanBeDestroyed() && !spriteAnim.IsPlayingAnim;
	}
}
