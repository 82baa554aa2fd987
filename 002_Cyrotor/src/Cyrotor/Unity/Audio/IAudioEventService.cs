/*
 * Creates FMOD events by name, in 2D or 3D, and plays and stops them. The Get methods return an
 * event for the caller to play later with PlayEvent. The Play methods create and start an event in
 * one call, returning it so it can be passed to StopEvent.
 */
using Cyrotor.Unity.Framework;
using FMOD;
using UnityEngine;

namespace Cyrotor.Unity.Audio
{
    public interface IAudioEventService : IService
    {
        FMOD.Event Get2DEvent(StaticString eventName, EVENT_MODE mode);

        /// <summary>
        /// This overload takes FMOD VECTOR positions; the next one takes Unity Vector3 values.
        /// </summary>
        FMOD.Event Get3DEvent(StaticString eventName, EVENT_MODE mode, VECTOR position, VECTOR velocity, VECTOR orientation);

        FMOD.Event Get3DEvent(StaticString eventName, EVENT_MODE mode, Vector3 position, Vector3 velocity, Vector3 orientation);

        void PlayEvent(FMOD.Event fmodEvent);

        FMOD.Event Play2DEvent(StaticString eventName);

        FMOD.Event Play3DEvent(StaticString eventName, Vector3 position, Vector3 velocity, Vector3 orientation);

        /// <summary>
        /// By default the event stops immediately and is not silent.
        /// </summary>
        void StopEvent(FMOD.Event fmodEvent, bool immediate = true, bool silent = false);
    }
}
