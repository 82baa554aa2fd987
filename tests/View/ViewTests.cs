/*
 * Checks how the view service moves focus after boot. OutGameView starts focused, and
 * PostViewChange only takes effect on the next frame. A view type that is not in the scene is
 * added to the root when posted and removed once another view takes the focus. GameView, part of
 * the boot scene, stays after being left.
 */
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ViewTests
	{
		private class TransientView : Cyrotor.Unity.View.View
		{
		}

		[Fact]
		public void AtTheStartEnteringRuntimeStateOutGameFocusesTheOutGameViewAndAPostedViewTakesTheFocusOnTheNextFrame()
		{
			GameObject root = ViewScene.Boot();
			IViewService views = Services.GetService<IViewService>();
			OutGameView outGame = root.GetComponent<OutGameView>();
			GameView game = root.GetComponent<GameView>();

			Assert.Same(outGame, views.CurrentView);
			Assert.True(outGame.Focused);

			views.PostViewChange(typeof(GameView));
			// The change is only queued, so the current view is unchanged until a frame runs.
			Assert.Same(outGame, views.CurrentView);
			Host.RunFrame();
			Assert.False(outGame.Focused);
			Assert.True(game.Focused);
			Assert.Same(game, views.CurrentView);
		}

		[Fact]
		public void APostedViewMissingFromTheSceneIsMadeAndDestroyedOnceLeftUnlessStatic()
		{
			GameObject root = ViewScene.Boot();
			IViewService views = Services.GetService<IViewService>();

			views.PostViewChange(typeof(TransientView));
			Host.RunFrame();
			TransientView transient = root.GetComponent<TransientView>();
			Assert.True(transient.Focused);

			views.PostViewChange(typeof(GameView));
			Host.RunFrame();
			Assert.Null(root.GetComponent<TransientView>());
			views.PostViewChange(typeof(OutGameView));
			Host.RunFrame();
			// GameView was left for OutGameView yet is still on the root, unlike TransientView.
			Assert.NotNull(root.GetComponent<GameView>());
		}
	}
}
