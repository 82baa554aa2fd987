/*
 * Creates and releases a single game and registers itself as the IGameService when services are
 * bound. CreateGame starts a coroutine that instantiates GamePrefab under this manager, finds its
 * Game component and ignites it, then raises CreateGameComplete and a Created GameChange. If that
 * coroutine throws, the exception handler records the error, reports a failed completion and calls
 * ReleaseGame. ReleaseGame cleans up whatever part of the game already exists. Both currentGame
 * and game must be null before a new game can be created, and ReleaseGame resets both.
 */
using System;
using System.Collections;
using Cyrotor.Unity.Framework;
using UnityEngine;

namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// Represents the game manager. The game service is responsible creating/destroying games.
	/// </summary>
	[Diagnostics.Tag("Game")]
	public class GameManager : Manager, IService, IGameService
	{
		public GameObject GamePrefab;

		/// <summary>
		/// Holds the instantiated prefab root. It can be set while game is still null, between
		/// instantiation and the component lookup.
		/// </summary>
		private GameObject currentGame;

		private UnityCoroutine creating;

		private UnityCoroutine releasing;

		private Game game;

		public event EventHandler<CreateGameCompleteEventArgs> CreateGameComplete;

		public event EventHandler<CreateGameProgressChangeEventArgs> CreateGameProgressChange;

		public event EventHandler<GameChangeEventArgs> GameChange;

		public IGame Game
		{
			get
			{
				return this.game;
			}
		}

		public override IEnumerator BindServices()
		{
			yield return base.BindServices();
			Cyrotor.Unity.Framework.Services.AddService<IGameService>(this);
			yield break;
		}

		public void CreateGame()
		{
			// Checks both fields, because a creation that failed or is still running may have set
			// the object before finding its Game component.
			if (this.Game != null || this.currentGame != null)
			{
				throw new InvalidOperationException("The game has already been created; consider releasing the current game first.");
			}
			if (this.GamePrefab == null)
			{
				throw new InvalidOperationException("The game prefab has not been set; the game cannot be created nor loaded.");
			}
			// Returns at once; success or failure is reported later through CreateGameComplete.
			UnityCoroutine.StartCoroutine(this, this.CreateGameAsync(), new EventHandler<CoroutineExceptionEventArgs>(this.CreateGameAsync_CoroutineExceptionHandler));
		}

		public void ReleaseGame()
		{
			if (this.game != null || this.currentGame != null)
			{
				// Listeners see Releasing and Released with the old game, which is null if
				// creation failed before the component was found.
				this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Releasing, this.game));
				if (this.game != null)
				{
					this.game.Release();
				}
				if (this.currentGame != null)
				{
					UnityEngine.Object.DestroyImmediate(this.currentGame);
				}
				this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Released, this.game));
				this.game = null;
				this.currentGame = null;
			}
		}

		protected virtual IEnumerator OnCreateGameAsync()
		{
			// Resets the last error before a new attempt; the exception handler sets it to -1 on
			// failure.
			this.SetLastError(0);
			if (this.GamePrefab == null)
			{
				throw new GameException("Invalid null game prefab, please set a game prefab on the game manager.");
			}
			this.currentGame = (UnityEngine.Object.Instantiate(this.GamePrefab) as GameObject);
			if (this.currentGame == null)
			{
				throw new GameException("Error while instantiating the game prefab; the game object is null.");
			}
			// Parents the new object under this manager, so destroying currentGame removes the
			// whole game hierarchy.
			this.currentGame.transform.parent = base.transform;
			Diagnostics.Log("The game prefab has been instantiated.", new object[0]);
			// Waits one frame after instantiating before looking up the Game component.
			yield return null;
			Game componentInChildren = this.currentGame.GetComponentInChildren<Game>();
			if (componentInChildren == null)
			{
				throw new GameException("Invalid null game behavior. The game prefab does not contain a game behavior.");
			}
			// Assigned before ignition, so the failure handler's ReleaseGame can reach it. Release
			// does nothing unless ignition completed.
			this.game = componentInChildren;
			Diagnostics.Log("The game behavior has been found.", new object[0]);
			yield return this.game.Ignite();
			Diagnostics.Log("The game has been ignited.", new object[0]);
			yield break;
		}

		private IEnumerator CreateGameAsync()
		{
			yield return this.OnCreateGameAsync();
			Diagnostics.Log("The game has been created.", new object[0]);
			this.OnCreateGameComplete(new CreateGameCompleteEventArgs(this.game, null, false));
			this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Created, this.game));
			yield break;
		}

		private void CreateGameAsync_CoroutineExceptionHandler(object sender, CoroutineExceptionEventArgs args)
		{
			GameException ex = new GameException("The game creation has failed.", args.Exception);
			this.SetLastError(-1, ex.ToString());
			this.OnCreateGameComplete(new CreateGameCompleteEventArgs(ex, false));
			// Cleans up the partly created game, so CreateGame can be called again afterwards.
			this.ReleaseGame();
		}

		private void OnCreateGameComplete(CreateGameCompleteEventArgs e)
		{
			if (this.CreateGameComplete != null)
			{
				this.CreateGameComplete(this, e);
			}
		}

		private void OnCreateGameProgress(CreateGameProgressChangeEventArgs e)
		{
			if (this.CreateGameProgressChange != null)
			{
				this.CreateGameProgressChange(this, e);
			}
		}

		private void OnGameChange(GameChangeEventArgs e)
		{
			if (this.GameChange != null)
			{
				this.GameChange(this, e);
			}
		}
	}
}
