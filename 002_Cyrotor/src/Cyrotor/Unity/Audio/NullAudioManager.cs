/*
 * Implements the audio service interfaces with no effect. Volume getters return 0, mute getters
 * return true and setters are ignored. Every method that returns an FMOD object or a LayeredEvent
 * returns null, so callers get no sound and must handle those nulls.
 */
namespace Cyrotor.Unity.Audio
{
    using Cyrotor.Unity.Framework;
    using System.Diagnostics;
    using UnityEngine;

    using Debug = UnityEngine.Debug;

    public class NullAudioManager : IAudioEventService, IAudioLayeredMusicService, IAudioMusicService, IAudioService, IAudioSettings, IService
    {
        public NullAudioManager()
        {
        }

        public bool MuteWhenLostFocus
        {
            get
            {
                return false;
            }

            set
            {
            }
        }

        /// <summary>
        /// Setters keep nothing: setting MasterVolume to 1 and reading it back still gives 0.
        /// </summary>
        public float MasterVolume
        {
            get { return 0f; }
            set { }
        }

        public bool MasterMute
        {
            get { return true; }
            set { }
        }

        public float MusicVolume
        {
            get { return 0f; }
            set { }
        }

        public bool MusicMute
        {
            get { return true; }
            set { }
        }

        public float AmbianceVolume
        {
            get { return 0f; }
            set { }
        }

        public bool AmbianceMute
        {
            get { return true; }
            set { }
        }

        public float SFXVolume
        {
            get { return 0f; }
            set { }
        }

        public bool SFXMute
        {
            get { return true; }
            set { }
        }

        public float GUIVolume
        {
            get { return 0f; }
            set { }
        }

        public bool GUIMute
        {
            get { return true; }
            set { }
        }

        public void FreeEventData(StaticString name)
        {
        }

        /// <summary>
        /// AudioReceiver treats this null as a missing category and logs a warning for each
        /// configured name.
        /// </summary>
        public FMOD.EventCategory GetCategoryByFmodName(string categoryFmodName)
        {
            return null;
        }

        public FMOD.EventGroup LoadEventData(StaticString name)
        {
            return null;
        }

        /// <summary>
        /// AudioReceiver accepts any Id of 0 or more, so a receiver registered here runs its
        /// Update. Its listener updates then go to the empty Set3DListenerAttributes below.
        /// </summary>
        public int RegisterListener(AudioReceiver listener)
        {
            return 0;
        }

        public void Set3DListenerAttributes(int listenerId, Vector3 position, Vector3 velocity, Vector3 forward, Vector3 up)
        {
        }

        /// <summary>
        /// A null here makes LayeredEvent.Update log that the event can't load and return false.
        /// </summary>
        public FMOD.Event Get2DEvent(StaticString eventName, FMOD.EVENT_MODE mode)
        {
            return null;
        }

        public FMOD.Event Get3DEvent(StaticString eventName, FMOD.EVENT_MODE mode, FMOD.VECTOR position, FMOD.VECTOR velocity, FMOD.VECTOR orientation)
        {
            return null;
        }

        public FMOD.Event Get3DEvent(StaticString eventName, FMOD.EVENT_MODE mode, Vector3 position, Vector3 velocity, Vector3 orientation)
        {
            return null;
        }

        public void PlayEvent(FMOD.Event fmodEvent)
        {
        }

        /// <summary>
        /// AudioReceiver does not use the returned value.
        /// </summary>
        public FMOD.Event Play2DEvent(StaticString eventName)
        {
            return null;
        }

        public FMOD.Event Play3DEvent(StaticString eventName, Vector3 position, Vector3 velocity, Vector3 orientation)
        {
            return null;
        }

        public void StopEvent(FMOD.Event fmodEvent, bool immediate = true, bool silent = false)
        {
        }

        public float GetParameterValue(uint audioParameterID)
        {
            return 0f;
        }

        public void Play(uint audioCueID)
        {
        }

        public void SetParameterValue(uint audioParameterID, float value)
        {
        }

        public void SetAmbientReverb(StaticString reverbPresetName)
        {
        }

        public void SetCategoryVolume(string categoryFmodName, float volume, float fadeDuration = 0)
        {
        }

        public void Stop(uint audioCueID)
        {
        }

        /// <summary>
        /// Returns null rather than a LayeredEvent, so callers must check it before use.
        /// </summary>
        public LayeredEvent PlayLayeredMusic(StaticString layeredMusicDefinitionReference, StaticString musicName, int priority)
        {
            return null;
        }

        public void StopAllMusics()
        {
        }

        public void StopMusic(StaticString musicName)
        {
        }

    }
}
