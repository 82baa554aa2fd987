/*
 * Keeps a list of player controllers and one active controller. Ignite waits for the base
 * ignition, then registers this object as the game's IPlayerControllerRepositoryService. Release
 * empties both the list and the active controller.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Unity.Game;

/// <summary>
/// Holds the game's player controllers; once ignited with the game, it is the game's player
/// controller repository service.
/// </summary>
public class PlayerControllerRepository : Ancillary, IPlayerControllerRepositoryService
{
	private List<PlayerController> playerControllers = new List<PlayerController>();

	public PlayerController ActivePlayerController { get; set; }

	public override IEnumerator Ignite(Cyrotor.Unity.Game.Game game)
	{
		yield return base.Ignite(game);
		game.Services.AddService<IPlayerControllerRepositoryService>(this);
	}

	public override void Release()
	{
		base.Release();
		this.playerControllers.Clear();
		this.ActivePlayerController = null;
	}

	public void Register(PlayerController instance)
	{
		// There is no duplicate check, so registering an instance twice lists it twice, and each
		// Unregister removes only one of those entries.
		this.playerControllers.Add(instance);
	}

	public void Unregister(PlayerController instance)
	{
		this.playerControllers.Remove(instance);
		// Clearing the active controller here keeps it from pointing at a controller that was just
		// removed.
		if (this.ActivePlayerController == instance)
		{
			this.ActivePlayerController = null;
		}
	}

	public IEnumerator<PlayerController> GetEnumerator()
	{
		return this.playerControllers.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
