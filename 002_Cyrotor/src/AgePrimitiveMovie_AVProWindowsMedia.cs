// Stand-in for the AVPro Windows Media movie plug-in's GUI primitive. No video is decoded and
// nothing is drawn: a movie that is played ends at once, on the next frame, with the completion
// message a finished movie sends (OnMoviePlaybackComplete, to PlaybackCompleteTarget or, when it
// is not set, to this object).
using UnityEngine;

/// <summary>
/// Plays a movie file in its transform's rectangle and reports the end of playback.
/// </summary>
public class AgePrimitiveMovie_AVProWindowsMedia : AgePrimitive
{
	public GameObject PlaybackCompleteTarget;

	private bool playing;

	public void PlayMovie()
	{
		this.playing = true;
	}

	public void StopMovie()
	{
		this.playing = false;
	}

	private void Update()
	{
		if (this.playing)
		{
			this.playing = false;
			GameObject target = this.PlaybackCompleteTarget != null ? this.PlaybackCompleteTarget : this.gameObject;
			target.SendMessage("OnMoviePlaybackComplete", SendMessageOptions.DontRequireReceiver);
		}
	}
}
