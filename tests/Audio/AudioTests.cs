/*
 * Tests the audio services after booting the view scene, advancing the game with Host frame calls.
 * Private state of the audio manager and of layered events, namely the music list and the current
 * theme event, is read by reflection to inspect the underlying FMOD events. The tests cover music
 * changes when the game view opens, a layered music heard over the dungeon music with its layer
 * parameter fading, and an emitter's 3D event. They also cover a receiver's category volume after
 * a listener jump, and the logging of an unknown event name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cyrotor;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class AudioTests
	{
		internal static float Volume(string category)
		{
			// Starts at -1 so that a volume left unset by getVolume cannot pass as a real one.
			float volume = -1f;
			Services.GetService<IAudioService>().GetCategoryByFmodName(category).getVolume(ref volume);
			return volume;
		}

		private static bool IsPlaying(FMOD.Event fmodEvent)
		{
			// Starts as ERROR; the result tests only the PLAYING bit of the flags that getState
			// reports.
			FMOD.EVENT_STATE state = FMOD.EVENT_STATE.ERROR;
			fmodEvent.getState(ref state);
			return (state & FMOD.EVENT_STATE.PLAYING) != 0;
		}

		private static FMOD.Event Theme(LayeredEvent music)
		{
			// Null once the music's theme is no longer playing, as the first test asserts.
			return (FMOD.Event)typeof(LayeredEvent).GetField("fmodEventCurrentTheme", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(music);
		}

		/// <summary>
		/// The musics of the audio manager, the one heard first.
		/// </summary>
		private static List<KeyValuePair<int, LayeredEvent>> Musics()
		{
			// A list of priority-and-music pairs from the audio manager.
			return (List<KeyValuePair<int, LayeredEvent>>)typeof(Cyrotor.Unity.Audio.AudioManager).GetField("musics", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Services.GetService<IAudioService>());
		}

		[Fact]
		public void TheOutGameViewStartsTheLayeredMusicMusicMenuTheGameViewSwitchesToMusicDungeonAndALayerIsAddedAndRemovedByItsParameter()
		{
			ViewScene.Boot();
			LayeredEvent menu = AudioTests.Musics()[0].Value;
			Assert.Equal("MusicMenu (playing: Master/Music/MusicMenu)", menu.ToString());
			Assert.True(AudioTests.IsPlaying(AudioTests.Theme(menu)));

			// A new game, entered with the menu's music still on.
			DungeonScene.NewGame(1);
			Assert.IsType<GameView>(Services.GetService<IViewService>().CurrentView);
			// Entering the game view has dropped the menu music's theme.
			Assert.Null(AudioTests.Theme(menu));
			// Single also asserts that the menu music is gone from the list.
			LayeredEvent dungeon = AudioTests.Musics().Single().Value;
			Assert.Equal("MusicDungeon (playing: Master/Music/MusicDungeon)", dungeon.ToString());

			// A music of a lower priority value is heard over it, until it stops.
			string layered = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(layered, "<Datatable><LayeredMusic Name=\"Layered\"><Event>Master/Music/MusicCrystalQuest</Event><EventLayer Name=\"Danger\" ParameterName=\"Progress\" MininumValue=\"0\" MaximumValue=\"1\" FadeDuration=\"0.1\"/></LayeredMusic></Datatable>");
			Assert.True(Databases.LoadDatabase<LayeredMusicDefinition>(layered));
			IAudioLayeredMusicService musics = Services.GetService<IAudioLayeredMusicService>();
			// Priority 1 is lower than the dungeon music's value, so this music takes over.
			LayeredEvent layer = musics.PlayLayeredMusic("Layered", "Layered", 1);
			Host.RunFrame();
			// One frame later, the dungeon music's theme has been dropped.
			Assert.Null(AudioTests.Theme(dungeon));
			FMOD.EventParameter parameter = null;
			// The parameter handle is fetched once and read after each fade.
			AudioTests.Theme(layer).getParameter("Progress", ref parameter);
			layer.SetLayerValue("Danger", 1f);
			// Four frames are enough for the 0.1-second fade to reach the target value.
			Host.RunFrames(4);
			float value = -1f;
			parameter.getValue(ref value);
			Assert.Equal(1f, value);
			layer.SetLayerValue("Danger", 0f);
			Host.RunFrames(4);
			parameter.getValue(ref value);
			Assert.Equal(0f, value);
			musics.StopMusic("Layered");
			Host.RunFrame();
			// Stopping the layered music brings the dungeon music's theme back to playing.
			Assert.True(AudioTests.IsPlaying(AudioTests.Theme(dungeon)));
		}

		[Fact]
		public void AnEmitterPlaysA3DEventAtItsPositionAndStopsItAndAReceiversCategoryVolumeFollowsTheListenerState()
		{
			ViewScene.Boot();
			GameObject emitterObject = new GameObject("Emitter");
			emitterObject.transform.position = new Vector3(3f, 0f, 4f);
			AudioEmitter emitter = emitterObject.AddComponent<AudioEmitter>();
			GameObject listenerObject = new GameObject("Listener");
			AudioReceiver receiver = listenerObject.AddComponent<AudioReceiver>();
			receiver.CategoryNames = new[] { "SFX" };
			receiver.FixedMaxAcceleration = false;
			receiver.TeleportEventName = string.Empty;
			// Two frames let the new emitter and receiver components start before they are used.
			Host.RunFrames(2);

			FMOD.Event alarm = emitter.PlayEvent("Master/Environment/CrystalAlarm");
			emitterObject.transform.position = new Vector3(5f, 0f, 4f);
			// The event follows the emitter after one frame, so its 3D position reports the moved
			// (5, 0, 4), not the start (3, 0, 4).
			Host.RunFrame();
			FMOD.VECTOR position = new FMOD.VECTOR(), velocity = new FMOD.VECTOR(), orientation = new FMOD.VECTOR();
			alarm.get3DAttributes(ref position, ref velocity, ref orientation);
			Assert.Equal(new[] { 5f, 0f, 4f }, new[] { position.x, position.y, position.z });
			Assert.True(AudioTests.IsPlaying(alarm));
			emitter.StopEvent(alarm);
			Assert.False(AudioTests.IsPlaying(alarm));

			// A jump faster than MaximumVelocityMagnitude fades the category down to MinimumFadeVolume and back up.
			listenerObject.transform.position = new Vector3(50f, 0f, 0f);
			List<float> volumes = new List<float>();
			for (int frame = 0; frame < 20; frame++)
			{
				Host.RunFrame();
				volumes.Add(AudioTests.Volume("SFX"));
			}
			Assert.True(volumes[0] < 1f);
			// The lowest volume seen over the 20 frames is compared to MinimumFadeVolume to three
			// decimal places.
			Assert.Equal(receiver.MinimumFadeVolume, volumes.Min(), 3);
			// By the last frame the category has faded back up past 0.8.
			Assert.True(volumes[volumes.Count - 1] > 0.8f);
		}

		[Fact]
		public void AnEventNameThatDoesNotExistIsReportedAndPlayingGoesOn()
		{
			ViewScene.Boot();
			List<string> messages = new List<string>();
			// Collects every logged message text. The handler is removed in the finally block so
			// that it does not outlive the test on the static event.
			Diagnostics.MessageLoggedEventHandler logged = message => messages.Add(message.Message);
			Diagnostics.MessageLogged += logged;
			try
			{
				IAudioEventService events = Services.GetService<IAudioEventService>();
				// An unknown name gives null instead of an event.
				Assert.Null(events.Play2DEvent("Master/Jingles/NoSuchJingle"));
				FMOD.Event hero = events.Play2DEvent("Master/Jingles/Hero");
				Host.RunFrame();
				Assert.Contains(messages, message => message.Contains("Master/Jingles/NoSuchJingle"));
				// The valid jingle played after the failed call is still heard.
				Assert.True(AudioTests.IsPlaying(hero));
			}
			finally
			{
				Diagnostics.MessageLogged -= logged;
			}
		}
	}
}
