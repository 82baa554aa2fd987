/*
 * Holds audio settings. Master, ambiance, GUI, music and SFX each have a mute flag paired with a
 * float volume. MuteWhenLostFocus is a separate flag for muting when the application loses focus.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Audio
{
    public interface IAudioSettings : IService
    {
        bool AmbianceMute
        {
            get;
            set;
        }

        float AmbianceVolume
        {
            get;
            set;
        }

        bool GUIMute
        {
            get;
            set;
        }

        float GUIVolume
        {
            get;
            set;
        }

        bool MasterMute
        {
            get;
            set;
        }

        float MasterVolume
        {
            get;
            set;
        }

        bool MusicMute
        {
            get;
            set;
        }

        float MusicVolume
        {
            get;
            set;
        }

        bool MuteWhenLostFocus
        {
            get;
            set;
        }

        bool SFXMute
        {
            get;
            set;
        }

        float SFXVolume
        {
            get;
            set;
        }
    }
}
