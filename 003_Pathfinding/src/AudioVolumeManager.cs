/*
 * Exposes the audio service's five volume channels (master, music, ambiance, SFX, GUI) as a
 * service that reads them, sets them and saves them to the application registry. The class keeps
 * no volume values of its own. Every getter and setter goes straight to the bound IAudioService,
 * so that binding must finish before any of them is called. After binding, BindServices registers
 * this manager as IAudioVolumeService and reloads the saved volumes. Each setter raises
 * OnAudioVolumesChanged after writing, so a restore raises the event once per channel, five times
 * in a row.
 */
using Cyrotor;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;
using System.Collections;

public class AudioVolumeManager : Manager, IAudioVolumeService, IService
{
    /// <summary>
    /// Filled only by the BindService callback; every getter, setter and save dereferences it.
    /// </summary>
    private IAudioService audioManager;
    /// <summary>
    /// Registry paths used by both RestoreSavedVolumes and SaveCurrentVolumes; the two methods must
    /// use the same keys, or saved values won't load back.
    /// </summary>
    private readonly StaticString registryMasterVolumeKey = new StaticString("Options/Audio/MasterVolume");
    private readonly StaticString registryBGMVolumeKey = new StaticString("Options/Audio/BGMVolume");
    private readonly StaticString registryAmbianceVolumeKey = new StaticString("Options/Audio/AmbianceVolume");
    private readonly StaticString registrySFXVolumeKey = new StaticString("Options/Audio/SFXVolume");
    private readonly StaticString registryGUIVolumeKey = new StaticString("Options/Audio/GUIVolume");

    /// <summary>
    /// Raised with no arguments after any single channel changes, so listeners must re-read every
    /// volume they need.
    /// </summary>
    public event OnAudioVolumesChangedEventHandler OnAudioVolumesChanged;

    public override IEnumerator BindServices()
    {
        yield return (base.BindServices());
        base.SetLastError(0, "Waiting for service dependencies...");
        // Execution waits here until an IAudioService exists, so RestoreSavedVolumes below never
        // runs with a null audioManager.
        yield return (base.BindService<IAudioService>(delegate (IAudioService service)
        {
            this.audioManager = service;
        }));
        // This registration happens after the audio service is bound, so clients that obtain this
        // service find it usable.
        Services.AddService<IAudioVolumeService>(this);
        this.RestoreSavedVolumes();
    }

    /// <summary>
    /// Pushes each stored registry value through the public setter, so the audio service gets
    /// updated and listeners are notified for each channel.
    /// </summary>
    public void RestoreSavedVolumes()
    {
        this.SetMasterVolume(Application.Registry.GetValue<float>(this.registryMasterVolumeKey));
        this.SetBGMVolume(Application.Registry.GetValue<float>(this.registryBGMVolumeKey));
        this.SetAmbianceVolume(Application.Registry.GetValue<float>(this.registryAmbianceVolumeKey));
        this.SetSFXVolume(Application.Registry.GetValue<float>(this.registrySFXVolumeKey));
        this.SetGUIVolume(Application.Registry.GetValue<float>(this.registryGUIVolumeKey));
    }

    /// <summary>
    /// Copies the audio service's live values into the registry; a volume changed directly on the
    /// audio service is saved too.
    /// </summary>
    public void SaveCurrentVolumes()
    {
        Application.Registry.SetValue<float>(this.registryMasterVolumeKey, this.audioManager.MasterVolume);
        Application.Registry.SetValue<float>(this.registryBGMVolumeKey, this.audioManager.MusicVolume);
        Application.Registry.SetValue<float>(this.registryAmbianceVolumeKey, this.audioManager.AmbianceVolume);
        Application.Registry.SetValue<float>(this.registrySFXVolumeKey, this.audioManager.SFXVolume);
        Application.Registry.SetValue<float>(this.registryGUIVolumeKey, this.audioManager.GUIVolume);
    }

    public float GetMasterVolume()
    {
        return this.audioManager.MasterVolume;
    }

    public float GetBGMVolume()
    {
        return this.audioManager.MusicVolume;
    }

    public float GetAmbianceVolume()
    {
        return this.audioManager.AmbianceVolume;
    }

    public float GetSFXVolume()
    {
        return this.audioManager.SFXVolume;
    }

    public float GetGUIVolume()
    {
        return this.audioManager.GUIVolume;
    }

    public void SetMasterVolume(float volume)
    {
        this.audioManager.MasterVolume = volume;
        if (this.OnAudioVolumesChanged != null)
        {
            this.OnAudioVolumesChanged();
        }
    }

    /// <summary>
    /// "BGM" here maps to the audio service's MusicVolume property, in this setter, its getter and
    /// the save and restore paths.
    /// </summary>
    public void SetBGMVolume(float volume)
    {
        this.audioManager.MusicVolume = volume;
        if (this.OnAudioVolumesChanged != null)
        {
            this.OnAudioVolumesChanged();
        }
    }

    public void SetAmbianceVolume(float volume)
    {
        this.audioManager.AmbianceVolume = volume;
        if (this.OnAudioVolumesChanged != null)
        {
            this.OnAudioVolumesChanged();
        }
    }

    public void SetSFXVolume(float volume)
    {
        this.audioManager.SFXVolume = volume;
        if (this.OnAudioVolumesChanged != null)
        {
            this.OnAudioVolumesChanged();
        }
    }

    public void SetGUIVolume(float volume)
    {
        this.audioManager.GUIVolume = volume;
        if (this.OnAudioVolumesChanged != null)
        {
            this.OnAudioVolumesChanged();
        }
    }
}
