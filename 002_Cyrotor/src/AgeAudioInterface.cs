/// <summary>
/// Declares the sound calls an audio back end must supply; AgeAudio plays its tags through
/// PlaySound on its static AgeAudioInterface field, and skips playback while that field is null.
/// </summary>
public abstract class AgeAudioInterface {
    public abstract FMOD.Event PlaySound(string eventName);
    public abstract void StopSound(FMOD.Event fmodEvent);
    public abstract FMOD.Event PlayAmbiance(string eventName);
    public abstract void PlayMusic(int musicCueId);
    public abstract void StopMusic(int musicCueId);
    public abstract void PlayLayeredMusic(string musicName);
    public abstract void SetLayerSystemState(string[] layers);
}
