/*
 * Plays the intro movie when shown and starts a new game when the movie ends, is skipped with the
 * left mouse button or any key, or has no movie component. OnMoviePlaybackComplete acts only while
 * the panel is visible, so later calls from Update after the hide do nothing.
 */
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Localization;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.View;
using UnityEngine;

public class MoviePanel : SingletonGuiPanel
{
	[SerializeField]
	AgePrimitiveMovie_AVProWindowsMedia movieCpnt;

	public override void Show(params object[] parameters)
	{
		if (movieCpnt != null)
			movieCpnt.PlayMovie();

		base.Show(parameters);
	}

	public void OnMoviePlaybackComplete()
	{
		if (!IsVisible)
			return;

		Hide(false);
		Services.GetService<IGameControlService>().StartNewGame();
	}
	
	// *********************************
	// Kept for retro compat (published)
	public void OnBinkMoviePlaybackComplete()
	{
		OnMoviePlaybackComplete();
	}
	// *********************************

	void Update()
	{
		if (movieCpnt == null)
		{
			OnMoviePlaybackComplete();
			return;
		}

		if (Input.GetMouseButton(0) || Input.anyKeyDown)
		{
			movieCpnt.StopMovie();
			OnMoviePlaybackComplete();
		}
	}
}
