/*
 * Combines event, layered music, music and settings services, and adds event data loading,
 * category lookup and volume, listener registration and ambient reverb. The int returned by
 * RegisterListener is the id passed to Set3DListenerAttributes.
 */
using Cyrotor.Unity.Framework;
using FMOD;
using UnityEngine;

namespace Cyrotor.Unity.Audio
{
    public interface IAudioService : IAudioEventService, IAudioLayeredMusicService, IAudioMusicService, IAudioSettings, IService
    {
        void FreeEventData(StaticString eventGroupName);

        EventCategory GetCategoryByFmodName(string categoryFmodName);

        /// <summary>
        /// Returns the loaded event group; FreeEventData takes the same group name.
        /// </summary>
        EventGroup LoadEventData(StaticString eventGroupName);

        int RegisterListener(AudioReceiver audioListener);

        void Set3DListenerAttributes(int listenerId, Vector3 position, Vector3 velocity, Vector3 forward, Vector3 up);

        void SetAmbientReverb(StaticString reverbPresetName);

        /// <summary>
        /// fadeDuration defaults to 0.
        /// </summary>
        void SetCategoryVolume(string categoryFmodName, float volume, float fadeDuration = 0f);
    }
}
