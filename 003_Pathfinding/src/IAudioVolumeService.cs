/*
 * Service for reading and setting master, music, ambiance, sound-effect and GUI volumes, which can
 * be saved and restored. Listeners subscribe to OnAudioVolumesChanged.
 */
using Cyrotor.Unity.Framework;

public interface IAudioVolumeService : IService
{
    event OnAudioVolumesChangedEventHandler OnAudioVolumesChanged;

    void RestoreSavedVolumes();

    void SaveCurrentVolumes();

    float GetMasterVolume();

    float GetBGMVolume();

    float GetAmbianceVolume();

    float GetSFXVolume();

    float GetGUIVolume();

    void SetMasterVolume(float volume);

    void SetBGMVolume(float volume);

    void SetAmbianceVolume(float volume);

    void SetSFXVolume(float volume);

    void SetGUIVolume(float volume);
}
