/*
 * Drives a UI panel through an initialize, load, show and hide lifecycle. Each step runs as a
 * coroutine whose handle is kept in its own field, so repeated calls made while it runs are
 * ignored. Show loads on demand and loading initializes on demand, so calling Show alone walks the
 * whole chain. Loading subscribes to the game service and tracks the current game through
 * OnLoadGame and OnUnloadGame. Subclasses override the virtual On* hooks, and the AgeTransform
 * found in Awake carries visibility, enabled state and the show and hide modifier animations.
 */
using System;
using System.Collections;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using UnityEngine;
using Diagnostics = Cyrotor.Diagnostics;

namespace Cyrotor.Unity.Gui
{
	[Diagnostics.TagAttribute("Gui")]
	public class GuiPanel : Cyrotor.Unity.Framework.Behaviour
	{
		/// <summary>
		/// Each handle is non-null only while its coroutine runs, and the async methods null their
		/// own field when they end.
		/// </summary>
		private UnityCoroutine initializing;
		private UnityCoroutine hiding;
		private UnityCoroutine loading;
		private UnityCoroutine showing;
		private bool initialized;
		private bool loaded;
		private bool visible;

		/// <summary>
		/// When false, OnShow and OnHide leave the AgeTransform modifiers alone so a subclass can
		/// drive them itself.
		/// </summary>
		protected bool autoPlayModifiers = true;

		public IGame Game { get; private set; }

		public int LastError { get; private set; }

		public string LastMessage { get; private set; }

		public string Name { get { return this.name; } }

		/// <summary>
		/// Setting this skips the show and hide coroutines but keeps the AgeTransform visibility in
		/// step with the flag.
		/// </summary>
		public bool IsVisible { get { return this.visible; } internal set { this.visible = value; if (this.AgeTransform != null) { this.AgeTransform.Visible = value; } } }
		protected AgeTransform AgeTransform { get; private set; }

		protected IGuiService GuiService { get; private set; }

		protected bool HasBeenInitialized { get { return this.initialized; } }

		public virtual void Disable()
		{
			if (null != this.AgeTransform && this.AgeTransform.Enable)
				this.AgeTransform.Enable = false;
		}

		public virtual void Enable()
		{
			if (this.AgeTransform != null && this.AgeTransform.Enable == false)
				this.AgeTransform.Enable = true;
		}

		public virtual bool HandleCancelRequest()
		{
			return false;
		}

		public virtual bool HandleNextRequest()
		{
			return false;
		}

		public virtual bool HandlePreviousRequest()
		{
			return false;
		}

		public virtual void Hide(bool instant = false)
		{
			// A hide is still carried out while a show is in progress, even though visible is not
			// yet true.
			if (this.visible == false && this.showing == null)
				return;

			this.SetLastError(0);

			if (this.hiding == null)
			{
				// If the coroutine completes inside StartCoroutine, its own "hiding = null" ran
				// before this assignment, so the IsFinished check clears the handle instead.
				this.hiding = UnityCoroutine.StartCoroutine(this, this.HideAsync(instant), this.ExceptionHandler);
				if (this.hiding.IsFinished)
					this.hiding = null;
				else
				{
					// An instant hide drives the coroutine to completion here, so the panel is
					// already hidden when Hide returns.
					if (instant)
					{
						this.hiding.RunUntilIsFinished();
						this.hiding = null;
					}
				}
			}
		}

		public virtual void Initialize()
		{
			if (this.initialized == true || this.initializing != null)
				return;

			this.initializing = UnityCoroutine.StartCoroutine(this, this.InitializeAsync(), this.ExceptionHandler);
			if (this.initializing.IsFinished)
				this.initializing = null;
		}

		public virtual void Show(params object[] parameters)
		{
			// An already visible panel ignores Show; Refresh is the way to show it again with new
			// parameters.
			if (this.visible == true)
				return;

			this.SetLastError(0);

			if (this.showing == null)
			{
				this.showing = UnityCoroutine.StartCoroutine(this, this.ShowAsync(parameters), this.ExceptionHandler);
				if (this.showing.IsFinished)
					this.showing = null;
			}
		}

		public virtual void Load()
		{
			if (this.loaded == true)
				return;

			this.SetLastError(0);

			if (this.loading == null)
			{
				this.loading = UnityCoroutine.StartCoroutine(this, this.LoadAsync(), this.ExceptionHandler);
				if (this.loading.IsFinished)
					this.loading = null;
			}
		}

		/// <summary>
		/// Re-runs the show with new parameters. Any pending show and hide are finished
		/// synchronously, a visible panel is hidden instantly, and then Show starts afresh.
		/// </summary>
		public virtual void Refresh(params object[] parameters)
		{
			if (this.showing != null)
			{
				this.showing.RunUntilIsFinished();
				this.showing = null;
			}

			if (this.hiding != null)
			{
				// Modifiers are reset before the hide is forced to finish, as an instant OnHide
				// does.
				this.AgeTransform.ResetAllModifiers(true, false);
				this.hiding.RunUntilIsFinished();
				this.hiding = null;
			}

			if (this.visible == true)
				this.Hide(true);

			this.Show(parameters);
		}

		public virtual void Unload()
		{
			// Nothing to undo when the panel is neither loaded nor loading.
			if (!this.loaded && this.loading == null)
				return;

			this.SetLastError(0);

			// The handle is dropped so that a later Load can start a new loading coroutine.
			if (this.loading != null)
				this.loading = null;

			base.StopAllCoroutines();

			if (this.Game != null)
			{
				this.OnUnloadGame(this.Game);
				this.Game = null;
			}

			// Mirrors the subscription made in LoadAsync.
			IGameService gameService = Cyrotor.Unity.Framework.Services.GetService<IGameService>();
			if (gameService != null)
				gameService.GameChange -= GameService_GameChange;

			this.OnUnload();

			this.loaded = false;
		}

		protected override void Awake()
		{
			base.Awake();
			// Without an AgeTransform the panel still runs, but every visibility, enable and
			// modifier step is skipped.
			this.AgeTransform = base.GetComponent<AgeTransform>();
			if (this.AgeTransform != null)
			{
				this.AgeTransform.StartNewMesh = true;
				// Starts from the transform's current visibility, so a panel authored as visible
				// counts as shown.
				this.visible = this.AgeTransform.Visible;
			}
			else
				Diagnostics.LogWarning("Cannot found an Age Transform component. Panel type = '{0}'.", new object[] { this.GetType().ToString() });
		}

		protected virtual IEnumerator OnHide(bool instant)
		{
			// Disabled first so the panel stops taking input while it animates out.
			this.Disable();

			if (this.AgeTransform != null)
			{
				if (this.AgeTransform.HasModifiers && this.autoPlayModifiers)
				{
					// An instant hide resets the modifiers instead of playing them, then waits for
					// any that are still running.
					if (instant)
					{
						this.AgeTransform.ResetAllModifiers(true, false);
						while (this.AgeTransform.ModifiersRunning)
							yield return null;
					}
					else
					{
						// Plays the modifiers with the first flag false, where OnShow passes true,
						// and waits until they stop.
						this.AgeTransform.StartAllModifiers(false, false);
						while (this.AgeTransform.ModifiersRunning)
							yield return null;
					}
				}

				if (this.AgeTransform.Visible)
					this.AgeTransform.Visible = false;
			}
		}

		protected virtual IEnumerator OnInitialize()
		{
			yield break;
		}

		protected virtual IEnumerator OnLoad()
		{
			yield break;
		}

		protected virtual IEnumerator OnLoadGame()
		{
			yield break;
		}

		protected virtual IEnumerator OnShow(params object[] parameters)
		{
			if (this.AgeTransform != null)
			{
				if (this.AgeTransform.Visible == false)
					this.AgeTransform.Visible = true;
				if (this.AgeTransform.HasModifiers && this.autoPlayModifiers)
				{
					// Resetting before starting makes each show replay the animation from its
					// beginning.
					this.AgeTransform.ResetAllModifiers(true, false);
					this.AgeTransform.StartAllModifiers(true, false);
				}
			}
			else
				Diagnostics.LogError("AgeTransform of " + this.name + " is null");

			this.Enable();

			yield break;
		}

		protected virtual void OnUnload()
		{ }

		protected virtual void OnUnloadGame(IGame game)
		{ }

		protected void SetLastError(int error)
		{
			this.LastError = error;
		}

		/// <summary>
		/// Only a non-zero error is logged; zero clears the error silently.
		/// </summary>
		protected void SetLastError(int error, string message)
		{
			this.LastError = error;

			if (error != 0)
				Cyrotor.Diagnostics.LogError(message);
		}

		/// <summary>
		/// Calls to this compile away unless ENABLE_PROFILER is defined, so otherwise LastMessage
		/// stays null.
		/// </summary>
		[System.Diagnostics.Conditional("ENABLE_PROFILER")]
		protected void SetLastMessage(string message)
		{
			this.LastMessage = message;
		}

		protected override IEnumerator Start()
		{
			// Initialization starts only after the base Start coroutine completes, and Start ends
			// once initialization does.
			yield return base.StartCoroutine(base.Start());
			this.Initialize();
			while (initializing != null)
				yield return null;
		}

		private void ExceptionHandler(object sender, CoroutineExceptionEventArgs args)
		{
			Diagnostics.LogError("An exception was raised: " + args.Exception.ToString());
		}

		private void GameService_GameChange(object sender, GameChangeEventArgs e)
		{
			switch (e.Action)
			{
				case GameChangeAction.Created:
					// Started without an exception handler, unlike the lifecycle coroutines.
					UnityCoroutine.StartCoroutine(this, this.LoadGameAsync(e.Game), null);
					break;
				case GameChangeAction.Releasing:
				case GameChangeAction.Released:
					// Only the game this panel holds is released; events about other games are
					// ignored.
					if (this.Game != null && this.Game == e.Game)
					{
						this.OnUnloadGame(this.Game);
						this.Game = null;
					}
					break;
			}
		}

		private IEnumerator HideAsync(bool instant)
		{
			// A non-instant hide waits for the show to end so OnShow and OnHide never interleave;
			// an instant one forces the show to complete first.
			if (this.showing != null)
			{
				if (instant)
				{
					this.showing.RunUntilIsFinished();
					this.showing = null;
				}
				else
				{
					while (this.showing != null)
						yield return null;
				}
			}

			yield return this.OnHide(instant);

			this.hiding = null;
			this.visible = false;
		}

		private IEnumerator InitializeAsync()
		{
			yield return this.OnInitialize();

			// Polls once per frame until the GUI service is registered, so initialization can span
			// several frames.
			this.GuiService = Cyrotor.Unity.Framework.Services.GetService<IGuiService>();
			while (this.GuiService == null)
			{
				yield return null;
				this.GuiService = Cyrotor.Unity.Framework.Services.GetService<IGuiService>();
			}

			this.initializing = null;
			// initializing is cleared and initialized set with no yield between, so waiters that
			// loop on initializing can then test initialized.
			Diagnostics.Assert(this.LastError == 0, "The gui panel has encountered an error while initializing.\n\rError: {0}\n\tMessage: {1}", this.LastError, this.LastMessage);
			this.initialized = true;
		}

		private IEnumerator LoadAsync()
		{
			if (this.initialized == false)
			{
				Initialize();
				while (initializing != null)
					yield return null;
			}

			// Stops here if initialization did not complete, leaving loaded false.
			if (initialized == false)
				yield break;

			if (this.initializing != null)
			{
				while (this.initializing != null)
					yield return null;
			}

			yield return this.OnLoad();

			IGameService gameService = Cyrotor.Unity.Framework.Services.GetService<IGameService>();
			if (gameService != null)
			{
				gameService.GameChange += GameService_GameChange;
				if (gameService.Game != null)
					yield return LoadGameAsync(gameService.Game);
			}

			this.loading = null;
			// Any error set during OnLoad or the game load leaves the panel unloaded, and
			// ShowAsync then gives up.
			this.loaded = this.LastError == 0;
		}

		private IEnumerator LoadGameAsync(IGame game)
		{
			if (game == null)
				throw new ArgumentNullException();

			// Loading the game already held does nothing; a different game first unloads the old
			// one.
			if (this.Game == game)
				yield break;

			if (this.Game != null)
				this.OnUnloadGame(this.Game);

			this.Game = game;

			yield return OnLoadGame();
		}

		private IEnumerator ShowAsync(params object[] parameters)
		{
			// Show triggers Load and waits for it; if loading failed the show ends silently with
			// visible still false.
			if (this.loaded == false)
			{
				this.Load();
				while (this.loading != null)
					yield return null;
			}

			if (this.loaded == false)
				yield break;

			yield return this.OnShow(parameters);

			this.showing = null;
			this.visible = true;
		}
	}
}
