/*
 * Serves the GUI's audio requests through the sound and music services, which are looked up at
 * construction and so must already be registered when an instance is created. Only PlaySound acts:
 * a null or empty name returns null; otherwise it fetches a 2D event, starts it and hands it back.
 */
using Cyrotor;
using Cyrotor.Unity.View;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Audio;

namespace Cyrotor.Unity.Gui.Proxies
{
    public class GuiAudioProxy : AgeAudioInterface
    {
        private IAudioMusicService musicService;

        private IAudioEventService soundService;

        public GuiAudioProxy()
        {
            this.soundService = Services.GetService<IAudioEventService>();
            Diagnostics.Assert(this.soundService != null);

            this.musicService = Services.GetService<IAudioMusicService>();
            Diagnostics.Assert(this.musicService != null);
        }

        public override FMOD.Event PlaySound(string eventName)
        {
            if (string.IsNullOrEmpty(eventName) == true)
            {
                return null;
            }

            FMOD.Event fmodEvent = this.soundService.Get2DEvent((StaticString)eventName, FMOD.EVENT_MODE.DEFAULT);
            // The event is returned after PlayEvent, so the caller holds the handle of the sound
            // that is playing.
            this.soundService.PlayEvent(fmodEvent);
            return fmodEvent;
        }

        public override void StopSound(FMOD.Event fmodEvent)
        {
        }

        public override FMOD.Event PlayAmbiance(string eventName)
        {
            return null;
        }

        public override void PlayMusic(int musicCueId)
        {
        }

        public override void StopMusic(int musicCueId)
        {
        }

        public override void PlayLayeredMusic(string musicName)
        {
        }

        public override void SetLayerSystemState(string[] layers)
        {
        }
    }
}
